/*
 * Message payload with a recipient, text type, agent id and nested content.
 */
namespace _MsgNS
{
    public class _Msg
    {
        public string touser;
        public string msgtype = "text";//固定为text
        public int agentid;
        public _content text;
    }
    public class _content
    {
        public string content;
    }
}
