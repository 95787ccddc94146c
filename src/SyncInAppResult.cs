/*
 * Decodes the server's verdict on a store purchase: SKU, order id and a result code. Process
 * reports success to PurchaseManager.syncAnswer only for RESULT_SUCCESS. Every other code,
 * including any beyond RESULT_WRONG_SIGNATURE, logs an error and reports failure for that order.
 */
using UnityEngine;

public class SyncInAppResult : Packet
{
    public string SKU;
    public string orderId;

    public const int RESULT_SUCCESS = 0;
    public const int RESULT_WRONG_SIGNATURE = 1;

    public int result;

    public SyncInAppResult()
    {

    }


    public override void ReadImpl()
    {
        SKU = ReadUTF8();
        orderId = ReadUTF8();
        result = ReadD();
    }

    public override void Process()
    {
        if (result == RESULT_SUCCESS)
        {
            PurchaseManager.syncAnswer(orderId, SKU, true);
        }
        else
        {
            Debug.LogError("Server discard our purchase with status: " + result);
            PurchaseManager.syncAnswer(orderId, SKU, false);
        }
    }
}
