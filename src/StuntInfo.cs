/// <summary>
/// One stunt of the shop; GameData keeps the list and the shop changes it in place.
/// </summary>
[System.Serializable]
public class StuntInfo
{
    public string technicalStuntName;
    public string userStuntName;
    public string description;
    public int price;
    public StuntPurchaseState purchaseState;
}
