// How an item is paid for (ItemDataInDB.payType); no member is named by the code.
public enum PayType
{
}
