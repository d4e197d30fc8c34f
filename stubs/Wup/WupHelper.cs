// Stand-in for the outside Wup helper: a JceStruct to its JCE bytes and back.
using Wup.Jce;

namespace Wup
{
    public static class WupHelper
    {
        public static byte[] RespToBytes(JceStruct resp)
        {
            var os = new JceOutputStream();
            resp.WriteTo(os);
            return os.ToByteArray();
        }

        public static T ByteToResp<T>(byte[] data) where T : JceStruct, new()
        {
            var resp = new T();
            resp.ReadFrom(new JceInputStream(data));
            return resp;
        }
    }
}
