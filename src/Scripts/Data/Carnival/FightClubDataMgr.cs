/*
 * Loads fight club competition rows from a FightClubScriptMgr asset and answers queries about
 * them. Init loads the asset from Resources if none was set in the inspector, and InitList must
 * run after that to copy its rows into the list that every query reads. Each getter turns
 * '#'-separated fields of the rows into arrays or integer lists, and most return null when no rows
 * are loaded. The reward getters keep only the rows whose difficulty equals the FightClub level in
 * the current save data.
 */
using System. Collections. Generic;
using UnityEngine;
using System. Collections;


/// <summary>
/// 読取FightClub腳本資料
/// </summary>
public class FightClubDataMgr : MonoSingleton<FightClubDataMgr>   
{
    //族存腳本資料
    [SerializeField]
    private FightClubScriptMgr mgr;


    //是否為爭霸賽模式
    public bool FightClubMode = false; 

    //是否扣除精靈體力
    public bool FightClubPkm = false;

    //存放競賽腳本的List
    private List<FightClubData> list = new List<FightClubData> ();

    //存放npc精靈數量
    public List<int> pkmNum = new List<int>();

    //初始化資料
     public void InitList()
    {
        // Needs mgr to be set, either in the inspector or by calling Init first.
        list = mgr.GetData();
    }

     public void Init()
    {
        if (mgr == null)
        {
            mgr = Resources.Load<FightClubScriptMgr>("FightClubScriptMgr");
        }
    }

    //取得npckey
    public string[] GetNpcNamekey()
    {
        if (list.Count > 0)
        {
            // The keys come back in row order, so key[i] belongs to list[i].
            string[] key = new string[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                key[i] = list[i].NPCkey;
            }
            return key;
        }
        else
        {
            return null;
        }

    }

    
    //取得npc精靈
    public List<List<int>> GetNpcPkm()
    {
        List<List<int>>npcPkm = new List<List<int>>();
        List<int> s = new List<int>();

        if (list.Count > 0)
        {
            for (int i = 0; i < list.Count; i++)
            {
                // The first field is how many creatures the NPC fields, and the rest are the ID
                // pool to draw from, e.g. "3#10#20#30#40".
                string[] pkm = list[i].pkm.Split('#');

                //存入npc精靈隻數
                pkmNum.Add(int.Parse(pkm[0]));
                //第一隻為隻數 其.餘隨機生成
                for (int j = 1; j < pkm.Length; j++)
                {
                    // The upper bound is exclusive, so r is 1 to Length-1 and the count field is
                    // never drawn. The same ID can be drawn more than once, e.g. 20, 40, 20.
                    int r = UnityEngine.Random.Range(1, pkm.Length);
                    s.Add(int.Parse(pkm[r]));
                    //當精靈數量等於規定數量則新增至list
                    if (s.Count ==pkmNum[i])
                    {
                        // The full team is stored and s starts fresh for the next row.
                        npcPkm.Add (s);
                        s = new List<int>();
                        break;
                    }

                }

            }
            return npcPkm;
        }
        else
        {
            Debug.Log("list无数据");
            return null;
        }

    }

    //難度階級
    public List<int> GetLv()
    {
       List<int> lv = new List<int>();

        if (list.Count > 0)
        {
            for (int i = 0; i < list.Count; i++)
            {
                lv.Add(list[i].difficulty);

            }
            return lv;
        }
        // With no rows this returns an empty list instead of null.
        return lv;
    }

    //複製列表
    public List<FightClubData> Clone()
    {
        List<FightClubData> temp = new List<FightClubData>();
        // This returns the stored list itself, not a copy, so changes made through it also change
        // this manager's data.
        temp = list;
        return temp;
    }


    //開放時間(輸入csv的index)
    public List<int> FightClubDatetime(int dataRow)
    {
        List<int> timer = new List<int>();
        if (list.Count > 0)
        {
            // dataRow must be a valid row index. OpenTime is read as '#'-separated integers.
            string[] Otime = list[dataRow].OpenTime.Split('#');

            for (int i = 0; i < Otime.Length; i++)
            {
                timer.Add(int.Parse(Otime[i]));

            }
            return timer;
        }
        else
        {
            Debug.Log("list为空");
            return null;
        }
    }
        


    //取得獎盃獎勵的道具ID
    public List<int> GetFightItem()
    {
        if (list.Count > 0)
        {
            List<int> temp = new List<int>();
            for (int i = 0; i < list.Count; i++)
            {

                // Items from every row at the player's level are appended together into one list.
                if (DataManager.I.currData.FightClub.inLV == GetLv()[i])
                {
                    string[] itemList = list[i].ItemID.Split('#');
                    for (int j = 0; j < itemList.Length; j++)
                    {
                        temp.Add(int.Parse(itemList[j]));
                    }
                }
            }
            return temp;

        }
        else
        {
            Debug.Log("list为空");
            return null;
        }
    }

    //取得獎盃獎勵的道具數量
    public List<int> GetFightItemNum()
    {
        if (list.Count > 0)
        {
            List<int> temp = new List<int>();
            for (int i = 0; i < list.Count; i++)
            {

                if (DataManager.I.currData.FightClub.inLV == GetLv()[i] && list [i].NPCkey == GetNpcNamekey()[i])
                {
                    // ItemNum is parsed the same way as ItemID, so its counts line up with the IDs
                    // by position.
                    string[] itemNum = list[i].ItemNum.Split('#');
                    for (int j = 0; j < itemNum.Length; j++)
                    {
                        temp.Add(int.Parse(itemNum[j]));
                    }
                }

            }
            return temp;
        }
        else
        {
            Debug.Log("list为空");
            return null;
        }
    }
}
