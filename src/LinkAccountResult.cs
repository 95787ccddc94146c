/// <summary>
/// Decodes a link reply as a ResultType, a level and an ASCII access key; the enum cast accepts
/// undefined codes such as 5 unchanged.
/// </summary>
class LinkAccountResult : Packet
{
    public enum ResultType
    {
        RESULT_LINKED =  0,
        RESULT_EXISTS =  1,
        RESULT_SWAP   =  2,
        RESULT_NOT_EXISTS = 3,
        RESULT_UNKNOWN_ERROR = 10
    }

    public ResultType result;
    public int level;
    public string accountAccessKey;

    public override void ReadImpl()
    {
        result = (ResultType)ReadD();
        level = ReadD();
        accountAccessKey = ReadASCII();
    }
}
