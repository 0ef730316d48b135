/*
 * Checks that a saved record activates a hero only when its content names that hero: LvBu's record
 * counts, while the record filed as CaoCao but naming LvBu leaves CaoCao inactive and only LvBu
 * available.
 */
using SoltaRen;
using Xunit;

public class AccountTests : GameTest
{
    [Fact]
    public void OnlyASavedRecordNamingTheHeroActivatesIt()
    {
        Account account = Account.instance;
        account.Reload();
        HeroInfo lvBu = HeroInfoStore.instance.LvBu, caoCao = HeroInfoStore.instance.CaoCao;
        Assert.Empty(account.availableHeroes);
        Assert.False(account.IsActivationContentValid("LvBu", "LvBu"));

        account.SaveActivationWithContent("LvBu", "{\"heroID\":\"LvBu\",\"code\":\"ABC\"}");
        account.SaveActivationWithContent("CaoCao", "{\"heroID\":\"LvBu\"}");
        account.Reload();
        Assert.True(account.IsHeroActivated(lvBu));
        Assert.False(account.IsHeroActivated(caoCao));
        Assert.Equal(new[] { lvBu }, account.availableHeroes);
    }
}
