// Stand-in for the outside JCE codec (Wup.Jce): writes "name: value" lines, indented by level, for a struct's Display.
using System.Text;

namespace Wup.Jce
{
    public class JceDisplayer
    {
        private readonly StringBuilder _sb;
        private readonly int _level;

        public JceDisplayer(StringBuilder sb, int level)
        {
            _sb = sb;
            _level = level;
        }

        public JceDisplayer Display(object value, string fieldName)
        {
            _sb.Append('\t', _level);
            if (fieldName != null)
                _sb.Append(fieldName).Append(": ");
            _sb.Append(value == null ? "null" : value.ToString()).Append('\n');
            return this;
        }
    }
}
