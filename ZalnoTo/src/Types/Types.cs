/*
 * Holds the single-letter material type codes as constants, and the group and standard types used
 * for part and assembly choices, each with settable properties.
 */
#region Using Directives
using System.Collections.Generic;
#endregion

namespace ZalnoTo.Types
{
    #region Seçimler
    /// <summary>
    /// Each code is one uppercase letter, and all ten codes are different.
    /// </summary>
    public struct MaterialTypes
    {
        public const string _gazli_yay = "A";
        public const string _stoper = "C";
        /// <summary>
        /// Elektrik Parçaları
        /// </summary>
        public const string _elektrik = "E";
        /// <summary>
        /// Döküm Parçaları
        /// </summary>
        public const string _dokum = "G";
        public const string _pnomatik = "H";
        public const string _kam = "K";
        /// <summary>
        /// Diğerleri
        /// </summary>
        public const string _digerleri = "N";
        /// <summary>
        /// Hadde Profilleri
        /// </summary>
        public const string _hadde_grubu = "P";
        /// <summary>
        /// Siparis Yok
        /// </summary>
        public const string _siparis_yok = "X";
        public const string _zimba = "Z";
    }
    #endregion

    #region Parça Montaj 

    public static class ParcaMontaj
    {
        /// <summary>
        /// Holds a group name and the list of standards that belong to it.
        /// </summary>
        public class Group
        {
            public string GroupName { get; set; }
            public List<Standard> Standards { get; set; }
        }

        /// <summary>
        /// Holds a standard's full name along with its NameTr and NameEn names.
        /// </summary>
        public class Standard
        {
            public string FullName { get; set; }
            public string NameTr { get; set; }
            public string NameEn { get; set; }
        }
    }
    #endregion
}
