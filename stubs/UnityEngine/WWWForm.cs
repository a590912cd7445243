// Stands in for UnityEngine.WWWForm: keeps the fields and binary data for whoever receives the form.
using System.Collections.Generic;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly Dictionary<string, string> fields = new Dictionary<string, string>();
        internal readonly Dictionary<string, (string fileName, byte[] data)> files = new Dictionary<string, (string, byte[])>();

        public void AddField(string fieldName, string value) => this.fields[fieldName] = value;

        public void AddBinaryData(string fieldName, byte[] contents, string fileName) => this.files[fieldName] = (fileName, contents);
    }
}
