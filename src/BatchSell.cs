/*
 * Runs a popup for selling part of an item stack. Show fills the text, moves the slider to full
 * and prices the whole stack. OnSliding reprices as the slider moves, and it reads the item set by
 * Show. Yes pays the player, uses up that quantity, runs the callback and hides the popup.
 */
using UnityEngine;

public class BatchSell : MonoBehaviour {
	public static BatchSell Inst;
	public UILabel _content;
	public UILabel _amount;
	public UISlider _slider;
	int max;
	int cur;
	int price;

	public delegate void OnSellFinish();

	OnSellFinish onSellFinish;

	ItemUnit iUnit;

	public void Wake() {
		// Sets the shared instance, then hides the popup until Show opens it.
		Inst = this;
		gameObject.SetActive(false);
	}

	void Update () {
	
	}

	public void Show(string content, ItemUnit iu, OnSellFinish callback = null) {

		//--Check Sprite Rates When UI Show
		GameMain.Inst.CheckRateStates();

		gameObject.SetActive(true);
		onSellFinish = callback;

		_content.text = content;
		iUnit = iu;
		max = iu.Amount;
		cur = max;
		price = 0;

		_slider.value = 1;
		OnSliding();
	}

	public void Yes () {

		if (iUnit != null && GameMain.Inst.ItemPack.ContainsKey(iUnit.Uid)) { //ContainsKey 看 key=UID在不在
			GameMain.Inst.AddMoney(price);
			UI_Common.Inst.ShowFloatHint("[FFFF00]" + DataTableManager.GetTableString(2019) + price.ToString("N0") + " z[-]");   //[-]結束所有的樣式 [FFFF00]黃色		

			ItemManager.UseItem(iUnit.Uid, cur);
			UI_Main.Inst.UpdatePlayerInfo();

			//play sound
			SoundManager.Inst.PlaySound("money2");
		} else {
			print("[ERROR]錯誤 UID不存在:" + (iUnit != null ? iUnit.Uid.ToString() : "null")); //顯示出是哪個UID ERROR
		}

		if (onSellFinish != null) { //執行此遊戲物件的函式
			onSellFinish();
			// Cleared so the callback runs only once per Show.
			onSellFinish = null;
		}

		No();

	}

	public void No() {
		gameObject.SetActive(false);
		iUnit = null;
	}

	public void OnSliding() {

		// With max 10 and slider 0.35, cur is 3; at slider 0 it is raised to 1, so at least one
		// item is sold.
		cur = (int)(max * _slider.value);
		if (cur <= 0) cur = 1;

		// Example: unit price 50, cur 3, rate 1.2 gives 180.
		price = Mathf.RoundToInt(iUnit.Price * cur * GameMain.Inst.MoneyRate);
		_amount.text = cur + "/" + max + "\n[FFFF00]" + price.ToString("N0") + " z";
	}

}
