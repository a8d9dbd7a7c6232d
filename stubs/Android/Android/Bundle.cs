// Stands in for Mono.Android's Android.OS.Bundle: the saved state given to Activity.OnCreate.
using System.Collections.Generic;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> valores = new Dictionary<string, object>();

        public void PutString(string key, string value) => valores[key] = value;

        public string GetString(string key) => valores.TryGetValue(key, out var v) ? v as string : null;

        public bool ContainsKey(string key) => valores.ContainsKey(key);
    }
}
