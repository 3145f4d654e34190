/*
 * Builds one ordered name-to-value map per text style by reading each public property through
 * reflection, in the styles' order, so the property pane gets a row per property and the
 * differences code can pair instances by position.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;

using Bentley.ECObjects.Instance;

namespace TextStyle
{
    /// <summary>
    /// Turns text styles into EC instances, one instance a style, its settings as properties.
    /// </summary>
    public class TextStyleObjPropertyEnabler
    {
        public ECInstanceList GetInstances(IEnumerable<Bentley.Internal.MicroStation.TextStyle> styles)
        {
            ECInstanceList instances = new ECInstanceList();
            // A null style in the sequence throws at GetType.
            foreach (Bentley.Internal.MicroStation.TextStyle style in styles)
            {
                OrderedDictionary instance = new OrderedDictionary();
                foreach (PropertyInfo property in style.GetType().GetProperties())
                    instance.Add(property.Name, property.GetValue(style, null));
                instances.Add(instance);
            }
            return instances;
        }
    }
}
