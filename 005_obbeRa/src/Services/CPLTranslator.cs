using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace EvveMex.CPLTemplates
{
    /// <summary>
    /// Turns a rendered receipt or report template into the printer's CPL commands.
    /// </summary>
    public interface ICPLTranslator
    {
        string Translate(string template);
    }

    /// <summary>
    /// A template is XML whose &lt;line&gt; elements are the printed lines (any other XML prints its
    /// text lines; plain text prints as it is). Each line becomes one CPL TEXT command of a label.
    /// </summary>
    public class CPLTranslator : ICPLTranslator
    {
        private const int LineHeight = 30;

        public string Translate(string template)
        {
            var lines = ReadLines(template ?? "");
            var cpl = new StringBuilder();
            cpl.Append($"! 0 200 200 {(lines.Count + 1) * LineHeight} 1\r\n");
            for (var i = 0; i < lines.Count; i++)
            {
                if (lines[i].Length > 0)
                    cpl.Append($"TEXT 7 0 0 {i * LineHeight} {lines[i]}\r\n");
            }
            cpl.Append("FORM\r\nPRINT\r\n");
            return cpl.ToString();
        }

        private static List<string> ReadLines(string template)
        {
            if (template.TrimStart().StartsWith("<"))
            {
                try
                {
                    var root = XDocument.Parse(template).Root;
                    var lineElements = root.Descendants("line").ToList();
                    if (lineElements.Any())
                        return lineElements.Select(l => l.Value.TrimEnd()).ToList();
                    template = root.Value;
                }
                catch (XmlException)
                {
                }
            }
            return template.Replace("\r\n", "\n").Split('\n').Select(l => l.TrimEnd()).ToList();
        }
    }
}
