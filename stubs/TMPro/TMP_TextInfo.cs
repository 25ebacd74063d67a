// Stand-in for TextMeshPro's TMP_TextInfo and TMP_LinkInfo: the <link="id">...</link> tags of a text.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace TMPro
{
    public class TMP_TextInfo
    {
        private static readonly Regex _linkTag = new Regex(
            "<link=(?:\"([^\"]*)\"|'([^']*)'|([^>]*))>",
            RegexOptions.IgnoreCase);

        public TMP_LinkInfo[] linkInfo;

        internal TMP_TextInfo(string text)
        {
            List<TMP_LinkInfo> links = new List<TMP_LinkInfo>();
            if (!string.IsNullOrEmpty(text))
            {
                foreach (Match match in _linkTag.Matches(text))
                {
                    string id = match.Groups[1].Success ? match.Groups[1].Value
                        : match.Groups[2].Success ? match.Groups[2].Value
                        : match.Groups[3].Value;
                    links.Add(new TMP_LinkInfo(id));
                }
            }
            linkInfo = links.ToArray();
        }
    }

    public struct TMP_LinkInfo
    {
        /// <summary>
        /// Only the id is kept, unlike TextMeshPro's link info, which also carries the link text
        /// and its character positions.
        /// </summary>
        private readonly string _linkId;

        internal TMP_LinkInfo(string linkId)
        {
            _linkId = linkId;
        }

        public string GetLinkID()
        {
            return _linkId;
        }
    }
}
