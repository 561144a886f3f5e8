/*
 * Keeps one shared static counter that hands out numbers cycling from 1 to 99.
 */
namespace DRASANEX.JXC.Lib.Cache
{
    public class StaticVar
    {
        public static int PackingAllDeskNO = 0;

        /// <summary>
        /// 获取新垛码
        /// </summary>
        public static int GetNewPackingAllDeskNO()
        {
            PackingAllDeskNO++;
            // A call made at 99 returns 1 again, so 0 only appears before the first call.
            if (PackingAllDeskNO > 99)
                PackingAllDeskNO = 1;

            return PackingAllDeskNO;
        }
    }
}
