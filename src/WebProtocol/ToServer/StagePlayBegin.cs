/*
 * Request that starts a stage. It sends stage_idx and, for stages not marked PvE, a use_items
 * table built from the stored item selection define.
 */
using System.Collections;
using SimpleJSON;

namespace WebProtocol.ToServer
{
    public class StagePlayBegin : Request
    {
        private const string _url = "stage/begin_stage.php";
        
        /// <summary>
        /// Maps a selection slot to an item id: slot 0 sends 3, slot 1 sends 1, slot 2 sends 2.
        /// </summary>
        int[] _itemArray = {3, 1, 2};

        public int _stageNumber = 1;

        public StagePlayBegin()
        {
            
        }

        public override string GetURL()
        {
            return _url;
        }

        public override Hashtable GetRequestData()
        {
            var data = new Hashtable();
            data.Add("stage_idx", _stageNumber);
            
            // The define is parsed as JSON, and its first three entries are compared with the
            // string "true".
            var items = JSONNode.Parse(DefineManager.Instance().GetDefine(DefineType.SELECT_ITEM) as string);

            var itemTable = new Hashtable();

            // Stage info is zero-based, so stage 1 reads element 0.
            if (!(UserInformationManager.GetSharedInstance().GetStageInfo()[_stageNumber - 1]).GetIsPve())
            {

                for (int i = 0; i < 3; i++)
                {
                    var isItemEquip = string.Equals((string) items[i], "true");

                    if (isItemEquip)
                    {
                        // Keys come from the running count, so they stay consecutive. For example,
                        // selections false, true, true give {0: 1, 1: 2}.
                        itemTable.Add(itemTable.Count, _itemArray[i]);
                    }
                }
            }
            // When nothing is equipped, or the stage is PvE, use_items is left out.
            if (itemTable.Count > 0)
            {
                data.Add("use_items", itemTable);
            }

            return data;
        }

        public override object GetResponseInstance()
        {
            return new ToClient.StagePlayBegin();
        }
    }
}
