//A mailbox between a UnityEvent and the menu item that reads it right after: the event writes, the item reads
public static class OneMessage
{
    public static string value;
    public static object objValue;
}
