using Xunit;
namespace Tests.DataAccessLayer
{
    public class Smoke { [Fact] public void Runs() { Assert.Equal("cgiosu", Utilities.TextOperations.ConvertLetters("çğıöşü")); } }
}
