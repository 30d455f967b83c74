/*
 * Adds a signed coin amount to the saved collection data and writes the archive. Execute changes
 * the first coin entry it finds in place or, if there is none, appends a new coin entry holding
 * the amount. It saves in both cases.
 */
using UnityEngine;

namespace Biped.GameCmd
{
    public class AddCoinCmd : IGameCommand
    {
        public override GameCommadType cmdType
        {
            get
            {
                return GameCommadType.CMD_ADDCOIN;
            }
        }

        protected override bool Execute(string[] args)
        {
            // args[0] is the header, so the amount is args[1]. A missing or non-numeric value
            // throws, and a negative value lowers the count.
            int cnt = int.Parse(args[1]);

            foreach (var item in ArchiveManager.data.collectData.commintCollect)
            {
                if (item.type == ItemType.Item_Type_Coin)
                {
                    // For example, with 120 coins stored, "addcoin 50" leaves 170. Only the first
                    // coin entry is updated, and the archive is saved before returning.
                    item.collectCount += cnt;
                    SimpleSingleton<ArchiveManager>.Instance.Save();
                    return true;
                }
            }

            CollectData data = new CollectData();
            data.type = Biped.ItemType.Item_Type_Coin;
            data.collectCount = cnt;

            ArchiveManager.data.collectData.commintCollect.Add(data);

            SimpleSingleton<ArchiveManager>.Instance.Save();

            return true;
        }

        public override string CommadHeader()
        {
            return "addcoin";
        }

        protected override string GetHelper()
        {
            return "addcoin cnt";
        }

        protected override string GetRespInfo()
        {
            return "";
        }

        private bool enable = true;
    }
}
