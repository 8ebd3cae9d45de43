using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace Installer.Localizer
{
    /// <summary>
    /// Translates the setup's English texts by the table of the current UI language. A table is
    /// an embedded Localizer/&lt;language&gt;.xml of Installer; without one, texts stay English.
    /// </summary>
    public class Translator
    {
        public static Translator Instance { get; } = new Translator();

        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();

        public void InitTranslateConverter()
        {
            _texts.Clear();
            var language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            using (var stream = typeof(Translator).Assembly.GetManifestResourceStream($"Installer.Localizer.{language}.xml"))
            {
                if (stream == null)
                {
                    return;
                }
                foreach (var text in XDocument.Load(stream).Root.Elements("Text"))
                {
                    _texts[(string)text.Attribute("Key")] = text.Value;
                }
            }
        }

        public string Translate(string text) => _texts.TryGetValue(text, out var translated) ? translated : text;
    }

    public static class TranslatorExtensions
    {
        public static string Translate(this string text) => Translator.Instance.Translate(text);
    }
}
