// Small working replacement of what the project uses of Bentley's EC libraries (Bentley.ECObjects.*,
// Bentley.Properties.Model): instances as ordered property name/value pairs, their differences, and a
// property pane that lists them. Not the real libraries.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Forms;
using Bentley.ECObjects.Instance;
using Bentley.Properties.Model;

namespace Bentley.ECObjects.Instance
{
    /// <summary>Instances, each its properties' names and values in order.</summary>
    public class ECInstanceList : List<OrderedDictionary> { }

    public class ECInstanceListSet : List<ECInstanceList> { }

    public static class ECInstanceDifferences
    {
        /// <summary>The names of the properties whose values differ between two paired instances.</summary>
        public class DifferenceList : List<string> { }

        /// <summary>Pairs the instances by position and lists what differs in each pair.</summary>
        public static List<DifferenceList> GetDifferences(ECInstanceList left, ECInstanceList right)
        {
            List<DifferenceList> differences = new List<DifferenceList>();
            for (int i = 0; i < Math.Min(left.Count, right.Count); i++)
            {
                DifferenceList names = new DifferenceList();
                names.AddRange(left[i].Keys.Cast<string>().Union(right[i].Keys.Cast<string>()).Where(name => !Equals(left[i][name], right[i][name])));
                differences.Add(names);
            }
            return differences;
        }
    }
}

namespace Bentley.Properties.Model
{
    /// <summary>Menu extensions of a property pane; only MicroStation's menus use them.</summary>
    public class ECMenuProviderList { }
}

namespace Bentley.ECObjects.UI
{
    public class ECFilterList : List<DifferencesFilter> { }

    /// <summary>Shows only the properties named in the differences.</summary>
    public class DifferencesFilter
    {
        readonly List<ECInstanceDifferences.DifferenceList> m_differences;

        public DifferencesFilter(List<ECInstanceDifferences.DifferenceList> differences) { m_differences = differences; }

        public bool Accepts(string propertyName) { return m_differences.Any(list => list.Contains(propertyName)); }
    }

    /// <summary>
    /// Lists the properties of the instances that every filter accepts in a details ListView: a row per
    /// property, a value column per instance, the left ones then the right ones. The arguments that only
    /// matter inside MicroStation are kept and not acted on.
    /// </summary>
    public class ECPropertyPane : UserControl
    {
        public ECPropertyPane(ECInstanceListSet instanceListSetLeft, ECInstanceListSet instanceListSetRight, ECFilterList filterList,
            ECMenuProviderList menuProviderList, string requestor, bool showNullProperties, bool handleArrayCountChanges,
            bool handleRefreshReloadChanges, bool selectionModeLeft, bool selectionModeRight, string stateFileName, int refreshTimeout)
        {
            List<OrderedDictionary> instances = new[] { instanceListSetLeft, instanceListSetRight }
                .Where(set => null != set).SelectMany(set => set).SelectMany(list => list).ToList();
            ListView view = new ListView { View = View.Details, Dock = DockStyle.Fill };
            view.Columns.Add("Property");
            foreach (OrderedDictionary instance in instances)
                view.Columns.Add("Value");
            foreach (string name in instances.SelectMany(instance => instance.Keys.Cast<string>()).Distinct())
            {
                if (filterList.All(filter => filter.Accepts(name)) && (showNullProperties || instances.Any(instance => null != instance[name])))
                    view.Items.Add(new ListViewItem(new[] { name }.Concat(instances.Select(instance => Convert.ToString(instance[name]))).ToArray()));
            }
            Controls.Add(view);
        }
    }
}
