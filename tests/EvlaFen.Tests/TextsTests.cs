using EvlaFen.Common;
using Xunit;

namespace EvlaFen.Tests
{
  public class TextsTests
  {
    [Fact]
    public void BothLanguagesHoldTheirTexts()
    {
      Assert.Equal("it-IT", Texts.GetResourcesForItalian().GetString("AA.Language"));
      Assert.Equal("en-US", Texts.GetResourcesForEnglish().GetString("AA.Language"));
      Assert.Equal("Sì", Texts.GetResourcesForItalian().GetString("StandardText.Yes"));
    }
  }
}
