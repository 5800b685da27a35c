/*
 * The in-app purchase screen: one IapItems cell per product of effect group 60 (ParmA the item
 * granted, ParmE 1 a one-time product), priced by the store. A purchase the store confirms grants
 * the item and saves; one it refuses shows a hint and grants nothing.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections.Generic;

public class UI_IAP : MonoBehaviour, IStoreListener
{
    public static UI_IAP Inst;

    /// <summary>商品的 effect 群組</summary>
    private const byte ProductGroup = 60;

    /// <summary>
    /// Read only by Enter, which calls Reposition on it after filling and hiding cells.
    /// </summary>
    private UIGrid _grid;
    /// <summary>
    /// Starts holding just the grid's first child. Enter passes this list to CommonInitSize with
    /// the product count and then walks every entry in it, so the list may be longer than the
    /// product list.
    /// </summary>
    private List<IapItems> _items = new List<IapItems>();
    /// <summary>
    /// Set only in OnInitialized. Enter reads prices through it and BuyItem starts purchases
    /// through it, so both depend on store initialization having succeeded first.
    /// </summary>
    private IStoreController store;

    void Awake()
    {
        Inst = this;
        _grid = transform.Find("Scroll View/Grid").GetComponent<UIGrid>();
        _items.Add(_grid.GetChild(0).GetComponent<IapItems>());

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (EffectData e in DataTableManager.GetEffectGroup(ProductGroup))
        {
            // Each product's store ID is its effect ID written as a string, so effect 12 becomes
            // "12". Enter, BuyItem and ProcessPurchase all depend on this same mapping. ParmE
            // equal to 1 registers the product as non-consumable; any other value registers it as
            // consumable.
            builder.AddProduct(e.ID.ToString(), e.ParmE == 1 ? ProductType.NonConsumable : ProductType.Consumable);
        }
        // Initialization finishes later. The result arrives through OnInitialized, which stores
        // the controller, or through OnInitializeFailed, which only logs a warning.
        UnityPurchasing.Initialize(this, builder);
    }

    public void Enter()
    {
        UI_Common.Inst.SetMenuActive(false);
        List<EffectData> list = DataTableManager.GetEffectGroup(ProductGroup);
        CommonFunction.CommonInitSize<IapItems>(list.Count, _items, _grid);
        for (int i = 0; i < _items.Count; i++)
        {
            // Cells beyond the product count are hidden instead of removed, so they can be reused
            // on a later Enter.
            if (i < list.Count)
            {
                _items[i].Init(list[i]);
                // The price is looked up with the same ID string that Awake registered, and is
                // shown as the store's localized text.
                _items[i].SetPrice(store.products.WithID(list[i].ID.ToString()).metadata.localizedPriceString);
            }
            else
            {
                _items[i].SetActive(false);
            }
        }
        _grid.Reposition();
    }

    public void OnPanelClick()
    {
        // Only the vertical position is tested. The first active cell whose range holds it gets
        // CheckBuy, and the break keeps one tap to at most one purchase.
        float posY = GameMain.GetUICamClickPos().y;
        for (int i = 0; i < _items.Count; i++)
        {
            if (_items[i].IsAtive && _items[i].IsInRange(posY))
            {
                _items[i].CheckBuy();
                break;
            }
        }
    }

    public void BuyItem(ushort effectId)
    {
        // The loading indicator stays up until the store answers. ProcessPurchase or
        // OnPurchaseFailed then hides it.
        UI_Common.Inst.ShowLoadingFlower(true, true);
        store.InitiatePurchase(effectId.ToString());
    }

    public void Close()
    {
        gameObject.SetActive(false);
        UI_Common.Inst.SetMenuActive(true);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        store = controller;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogWarning("IAP init failed: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // The store ID is parsed back into the effect ID registered in Awake.
        EffectData eData = DataTableManager.GetEffDataData(ushort.Parse(e.purchasedProduct.definition.id));
        // One unit of the effect's ParmA item is granted per purchase.
        ItemUnit item = ItemManager.CreateItem(eData.ParmA, 1);
        ItemManager.AddItem(item);
        // The save happens before Complete is returned. Complete tells Unity IAP the purchase
        // needs no more processing.
        GameMain.Inst.Save();

        UI_Common.Inst.ShowLoadingFlower(false);
        UI_Common.Inst.ShowGetItemHint(item);
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        UI_Common.Inst.ShowLoadingFlower(false);
        UI_Common.Inst.ShowCommonHint((ushort)2183, null);
    }
}
