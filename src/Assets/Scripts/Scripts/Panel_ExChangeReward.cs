/*
 * Builds the ticket exchange panel by cloning one GameCenterAwardItem from a template for each
 * entry in the award table, then loads the icons one after another. After an exchange, RefreshItem
 * updates every row's button shade and the ticket label. Icon textures are loaded under group id
 * 5555, and OnDestroy unloads that group as a whole.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Panel_ExChangeReward : MonoSingleton<Panel_ExChangeReward>
{
    [SerializeField]
    private GameCenterAwardItem baseItem;
    [SerializeField]
    private UIGrid uiGrid;
    [SerializeField]
    private UILabel ticketLabel;
    [SerializeField]
    private GameObject closeBtn;

    private GameCenterAwardDataMgr dataMgr;

    private List<GameCenterAwardItem> itemList = new List<GameCenterAwardItem>();

	void Start()
	{
        dataMgr = GameCenterAwardDataMgr.Instance;
		UIEventListener.Get(closeBtn.gameObject).onClick = ClickClose;

        Init();
	}

	void ClickClose(GameObject go)
	{
		Panel_Money.Instance.Show(false);
		ResourceMgr<AudioClip, AudioManager>.Instance.PlaySound(SoundType.Click);
        GameUIControl.Instance.AllowControl();
        Destroy(gameObject);
	}

    void Init()
    {
		Panel_Money.Instance.Show(true);

        CreateItem();
		ticketLabel.text = DataManager.I.currData.GetGameCenterTicket().ToString();
    }

    void CreateItem()
    {
        // Clones are added beside the template under its parent, and UIGrid.Reposition lays them
        // out afterwards.
        GameObject parent = baseItem.transform.parent.gameObject;
		List<GameCenterAwardData> dataList = dataMgr.GetAwardDataMgr();

        foreach (GameCenterAwardData data in dataList)
		{
			GameCenterAwardItem initItem = NGUITools.AddChild(parent, baseItem.gameObject).GetComponent<GameCenterAwardItem>();
			initItem.gameObject.SetActive(true);
			//filter aw3ardType to sprite and text
			data.FilterAwardType();
			initItem.UpdateData(data);
            initItem.UpdateExchangeBtn(DataManager.I.currData.GetGameCenterTicket());
			itemList.Add(initItem);
		}

        uiGrid.Reposition();

        LoadIconTextrue(0);
    }

	/// <summary>
	/// Coroutine form: it starts each item's load half a second after the previous one, without
	/// waiting for that load to finish.
	/// </summary>
	IEnumerator LoadIconTextrue()
    {
		TextureMgr tmgr = ResourceMgr<Texture, TextureMgr>.Instance;
		int IconGroupId = 5555;
		foreach(GameCenterAwardItem item in itemList)
        {
			tmgr.LoadUncompressed(item.awardData.icon, IconGroupId, () =>
			{
				if (item != null)
				{
					item.SetIconTexture(tmgr.Get(item.awardData.icon, IconGroupId));
				}
			});
            
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Loads the icon at itemListCount, and in the load callback sets it and recurses with the next
    /// index, so only one request is open at a time. It stops once the index reaches the list's
    /// length, and an empty list loads nothing.
    /// </summary>
    void LoadIconTextrue(int itemListCount)
    {
        if(itemListCount >= itemList.Count)
        {
            return;
        }
        TextureMgr tmgr = ResourceMgr<Texture, TextureMgr>.Instance;
        int IconGroupId = 5555;
        tmgr.LoadUncompressed(itemList[itemListCount].awardData.icon, IconGroupId, () =>{
            string texture = itemList[itemListCount].awardData.icon;
            Texture t = tmgr.Get(texture, IconGroupId);
            itemList[itemListCount].SetIconTexture(t);
            itemListCount += 1;
            LoadIconTextrue(itemListCount);
        });

       
    }

	public void RefreshItem()
	{
		int nowTicket = DataManager.I.currData.GetGameCenterTicket();
		foreach (GameCenterAwardItem gcai in itemList)
		{
			gcai.UpdateExchangeBtn(nowTicket);
		}

		ticketLabel.text = nowTicket.ToString();
	}

	/// <summary>
	/// Releases every icon texture loaded under group 5555 and empties the row list.
	/// </summary>
	void OnDestroy()
	{
		TextureMgr tmgr = ResourceMgr<Texture, TextureMgr>.Instance;
		if (tmgr != null)
		{
			tmgr.UnLoad(5555);
		}
		itemList.Clear();
	}
}
