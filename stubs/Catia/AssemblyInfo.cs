// Stands in for CATIA V5's automation type libraries: CATIA is a CAD system that can't run here.
// The tests read the stand-in's recorded state (commands sent, shown flags, clipboard).
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Tests")]
