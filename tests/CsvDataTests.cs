/*
 * Checks that the hero config CSV keeps a quoted multi-paragraph field with commas in one piece
 * and that later fields still parse in place.
 */
using SoltaRen;
using Xunit;

public class CsvDataTests : GameTest
{
    [Fact]
    public void QuotedIntroductionKeepsCommasAndParagraphsAndLaterRowsStayInPlace()
    {
        HeroInfo lvBu = HeroInfoStore.instance.LvBu;
        Assert.StartsWith("吕布，字奉先, 五原郡", lvBu.introduction);
        Assert.EndsWith("震慑敌人。", lvBu.introduction);
        Assert.Contains("\n\n他手持方天画戟", lvBu.introduction);
        Assert.Equal(3600f, lvBu.properties.maxHP);
        Assert.Equal(330f, lvBu.properties.moveSpeed);
        Assert.Equal("天威", lvBu.skills[2].name);

        // The raw CsvData cell keeps its quotes, while HeroInfo holds the unquoted text.
        string quoted = new CsvData("Configs/LvBu").GetDataByIndex(2, 1);
        Assert.Equal("\"" + lvBu.introduction + "\"", quoted);
    }
}
