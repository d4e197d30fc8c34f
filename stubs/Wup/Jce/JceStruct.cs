// Stand-in for the outside JCE codec (Wup.Jce): the base of every tagged-field message.
using System.Text;

namespace Wup.Jce
{
    public abstract class JceStruct
    {
        public abstract void WriteTo(JceOutputStream _os);

        public abstract void ReadFrom(JceInputStream _is);

        public virtual void Display(StringBuilder _os, int _level)
        {
        }
    }

    // Wire types carried in the low four bits of a field's head byte.
    internal static class JceType
    {
        public const byte Byte = 0, Short = 1, Int = 2, Long = 3, String1 = 6, String4 = 7, Zero = 12, SimpleList = 13;
    }
}
