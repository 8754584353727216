using System;
using System.IO;
using CatiaAccessLayer.CatInstance;
using INFITF;

namespace Tests.Catia
{
    // Each test starts with no open document in the CATIA stand-in's session and a folder of its own
    public abstract class CatiaTestBase : IDisposable
    {
        protected readonly string _folder = Path.Combine(Path.GetTempPath(), "catia-tests-" + Guid.NewGuid().ToString("N"));

        protected CatiaTestBase()
        {
            CloseAll();
            Directory.CreateDirectory(_folder);
        }

        protected static Application App => CatInstanceApp.GetApplicationObject();

        protected static void CloseAll()
        {
            var app = App;
            while (app.Documents.Count > 0)
            {
                object first = 1;
                app.Documents.Item(ref first).Close();
            }
        }

        public void Dispose()
        {
            CloseAll();
            Directory.Delete(_folder, true);
        }
    }
}
