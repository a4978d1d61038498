// Stand-in for Chilkat's StringArray (the Chilkat component is not served here): a list of strings.
using System.Collections.Generic;

namespace Chilkat
{
    public class StringArray
    {
        private readonly List<string> items = new List<string>();

        public int Count
        {
            get { return items.Count; }
        }

        public string GetString(int index)
        {
            if (index < 0 || index >= items.Count) return null;
            return items[index];
        }

        public bool Append(string str)
        {
            items.Add(str);
            return true;
        }
    }
}
