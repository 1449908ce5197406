// Stand-in for the Windows Runtime collection types Windows.Foundation.Collections.ValueSet and
// IPropertySet: a string-keyed dictionary of objects.
using System.Collections.Generic;

namespace Windows.Foundation.Collections
{
    public interface IPropertySet : IDictionary<string, object>
    {
    }

    public sealed class ValueSet : Dictionary<string, object>, IPropertySet
    {
        public void Add(KeyValuePair<string, object> item)
        {
            Add(item.Key, item.Value);
        }
    }
}
