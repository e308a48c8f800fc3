// Stand-in for the SmartLocalization package: the language manager reads Localization/<code>.txt
// (key=value lines) from the working folder where that file exists.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace SmartLocalization
{
    public class LanguageManager : MonoBehaviour
    {
        static LanguageManager instance;
        Dictionary<string, string> texts = new Dictionary<string, string>();

        public static LanguageManager Instance => instance ? instance : instance = new GameObject("LanguageManager").AddComponent<LanguageManager>();

        public void ChangeLanguage(string languageCode)
        {
            string path = Path.Combine("Localization", languageCode + ".txt");
            if (File.Exists(path))
                texts = File.ReadLines(path).Select(l => l.Split('=', 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);
        }

        public string GetTextValue(string key) => texts.GetValueOrDefault(key);
    }
}
