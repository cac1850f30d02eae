using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The store listener: defines the products, buys them and hands completed purchases to the game.
/// Paid peg packs use their pack id in Constants as the product id.
/// </summary>
public class IAPManager : MonoBehaviour, IStoreListener
{
    public Kivo MainScript;
    public Ui uiScript;

    public const string productNoAds = "noads";
    public const string productNoAdsConsumable = "noadsconsumable";
    public const string productClues100 = "clues100";
    public const string productClues500 = "clues500";
    public const string productClues1000 = "clues1000";

    private IStoreController storeController;
    private IExtensionProvider storeExtensions;

    void Start()
    {
        if (storeController == null)
        {
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(productNoAds, ProductType.NonConsumable);
        builder.AddProduct(productNoAdsConsumable, ProductType.Consumable);
        builder.AddProduct(productClues100, ProductType.Consumable);
        builder.AddProduct(productClues500, ProductType.Consumable);
        builder.AddProduct(productClues1000, ProductType.Consumable);
        for (int i = Constants.qtyFreePacks; i < Constants.pegPacks.Count; i++)
        {
            builder.AddProduct(Constants.pegPacks[i], ProductType.NonConsumable);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    public void BuyNoAds()
    {
        BuyProductID(productNoAds);
    }

    public void BuyNoAdsConsumable()
    {
        BuyProductID(productNoAdsConsumable);
    }

    public void Buy100Clues()
    {
        BuyProductID(productClues100);
    }

    public void Buy500Clues()
    {
        BuyProductID(productClues500);
    }

    public void Buy1000Clues()
    {
        BuyProductID(productClues1000);
    }

    /// <summary>
    /// index is a position in Ui.packs, the paid packs the store returned.
    /// </summary>
    public void BuyPegPack(int index)
    {
        BuyProductID(uiScript.packs[index].definition.id);
    }

    public bool Bought(string productId)
    {
        Product product = storeController == null ? null : storeController.products.WithID(productId);
        return product != null && product.hasReceipt;
    }

    public ProductCollection RetrieveAllProducts()
    {
        return storeController.products;
    }

    public void RestorePurchases()
    {
        print("RestorePurchases started");
        storeExtensions.GetExtension<IAppleExtensions>().RestoreTransactions((result) =>
        {
            print("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
        });
    }

    private void BuyProductID(string productId)
    {
        Product product = storeController == null ? null : storeController.products.WithID(productId);
        if (product == null)
        {
            print("BuyProductID: FAIL. Not purchasing product, either is not found or store not initialised: " + productId);
            return;
        }
        print("Purchasing product: " + productId);
        storeController.InitiatePurchase(product);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        print("OnInitialized: PASS");
        storeController = controller;
        storeExtensions = extensions;
        uiScript.PopulateShop();
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        print("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        string id = args.purchasedProduct.definition.id;
        print("ProcessPurchase: PASS. Product: " + id);
        if (id == productNoAds || id == productNoAdsConsumable)
        {
            uiScript.SetAdsOff();
        }
        else if (id == productClues100 || id == productClues500 || id == productClues1000)
        {
            MainScript.AddClues(int.Parse(id.Substring(5)));
            uiScript.RetrieveAndDisplayCluesInPanel();
        }
        else if (Constants.pegPacks.IndexOf(id) >= Constants.qtyFreePacks)
        {
            uiScript.BoughtPegPack(Constants.pegPacks.IndexOf(id));
        }
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        print("OnPurchaseFailed: FAIL. Product: " + product.definition.id + ", PurchaseFailureReason: " + failureReason);
    }
}
