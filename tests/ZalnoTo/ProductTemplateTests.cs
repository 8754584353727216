using System.IO;
using System.Linq;
using CatiaAccessLayer;
using DataAccessLayer;
using INFITF;
using ProductStructureTypeLib;
using Tests.Catia;
using Xunit;
using ZalnoTo.Helpers;
using ProductOps = ZalnoTo.Helpers.CatDocumentHelper.ProductOps;

namespace Tests.ZalnoTo
{
    public class ProductTemplateTests : CatiaTestBase
    {
        [Fact]
        public void ProcessProduct_OpensTheTemplateNamesItSavesItAndReopensTheCopy()
        {
            string script = DataHelper.CopyNamingScript(BomTests._zalnoTo);
            Assert.Equal(Path.Combine(AssemblyOperations.GetModuleAppDataFolder(BomTests._zalnoTo), "ZalnoTo.CatScript"), script);
            Assert.True(File.Exists(script));
            string template = ProductOps.CopyProductToAppData("STOPER", Path.Combine(_folder, "app"), AssemblyOperations.GetAssemblySourceFolder(BomTests._zalnoTo));
            Assert.Equal(Path.Combine(_folder, "app", "STOPER", "STOPER.CatProduct"), template);
            string saveFolder = Directory.CreateDirectory(Path.Combine(_folder, "kalip")).FullName;
            SystemService._scripts.Clear();

            var document = (ProductDocument)ProductOps.ProcessProduct(template, saveFolder, script);

            var product = document.Product;
            string index = CatiaParameter.GetParameterValue(product, "Index");
            Assert.Equal(4, index.Length);
            Assert.Equal("STOPER_" + index, product.PartNumber);
            Assert.Equal(Path.Combine(saveFolder, "STOPER_" + index + ".CatProduct"), document.FullName);
            Assert.True(product.Parameters.Item("xxxxx").Hidden && product.Parameters.Item("xxxxy").Hidden);
            Assert.Equal(new[] { "STOPER_GOVDE.1", "STOPER_PIM.1" }, product.Products.Cast<Product>().Select(p => p.Name));
            Assert.True(File.Exists(Path.Combine(saveFolder, "STOPER_PIM.CatPart")));
            Assert.Equal(new[] { script + "#CATMain", script + "#CATMain" }, SystemService._scripts);
            Assert.False(Directory.Exists(Path.GetDirectoryName(template)));
        }

        [Fact]
        public void ProductTemplate_Missing_IsNotCopiedOrOpened()
        {
            Directory.CreateDirectory(Path.Combine(_folder, "PrdData", "BOS"));
            Assert.Equal("", ProductOps.CopyProductToAppData("BOS", _folder, _folder));
            Assert.Equal("", DataHelper.CopyNamingScript(typeof(ProductTemplateTests).Assembly));
            Assert.Null(ProductOps.ProcessProduct(Path.Combine(_folder, "YOK.CatProduct"), _folder, ""));
        }
    }
}
