/*
 * TagHelper builds XML-style start and end tags around one name given at construction, so "abc"
 * yields "<abc>" and "</abc>".
 */
namespace ArcSimulator.SCAIP
{
    public class TagHelper
    {
        private string _nameTag;

        public TagHelper(string nameTag)
        {
            _nameTag = nameTag;
        }

        public string EndTag
        {
            get
            {
                return "</" + _nameTag + ">";
            }
        }

        public string StartTag
        {
            get
            {
                return "<" + _nameTag + ">";
            }
        }
    }
}
