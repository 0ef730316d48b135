/*
 * Enumerates the heroes; TotalCount is the number of heroes, not one.
 */
namespace SoltaRen
{
    public enum HeroIndex
    {
        XiaoQiao,
        LvBu,
        TaiShiCi,
        CaoCao,
        ZhangFei,

        TotalCount
    }
}
