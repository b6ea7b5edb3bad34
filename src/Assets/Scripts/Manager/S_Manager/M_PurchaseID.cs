//Index of a product in GameSDKManager's product list.
public enum M_PurchaseID
{
}
