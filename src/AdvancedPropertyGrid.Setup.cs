using System.Windows.Forms;

using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.Properties.Model;

namespace TextStyle
{
    public partial class AdvancedPropertyGrid
    {
        /// <summary>
        /// Every pane this class builds passes these two names on. Setting them here makes them
        /// ready before the first instance exists.
        /// </summary>
        static AdvancedPropertyGrid()
        {
            StateFileName = "TextStylePropertyPane.xml";
            RequesterName = "TextStyle";
        }

        /// <summary className="AdvancedPropertyGrid">
        /// Creates the control: the mode box and the library check box above the property pane.
        /// </summary>
        public AdvancedPropertyGrid()
        {
            m_enabler = new TextStyleObjPropertyEnabler();

            // Stays disabled until a selection can be compared. LoadTextStyles switches it on and
            // off.
            m_modeCBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = COMBOBOX_WIDTH, Enabled = false };
            m_modeCBox.Items.AddRange(new object[] { "Properties", "Compare", "Differences only" });
            m_modeCBox.SelectedIndex = 0;
            // Loads with compare true because the user can only change the mode while the box is
            // enabled. The new pane then gets its size.
            m_modeCBox.SelectedIndexChanged += (sender, args) => { LoadTextStyles(true); SetSize(Width, Height); };

            m_checkBox = new CheckBox { Text = "Compare with library", Width = CHECKBOX_WIDTH, Enabled = false };
            m_checkBox.CheckedChanged += LibCheckBox_Changed;

            m_comboPanel = new FlowLayoutPanel { Dock = DockStyle.Top, Height = COMBOBOX_HEIGHT, WrapContents = false };
            m_comboPanel.Controls.Add(m_modeCBox);
            m_comboPanel.Controls.Add(m_checkBox);

            m_Container = new Panel();
            m_Container.Controls.Add(m_comboPanel);
            Controls.Add(m_Container);
        }

        /// <summary className="AdvancedPropertyGrid">
        /// Called by the Text Styles dialog with its selected entries: two are compared with each other, one that
        /// differs from its library copy with that copy while the library box is checked, others are shown.
        /// </summary>
        /// <param name="entries">the selected entries of the dialog's list</param>
        public unsafe void SetSelectedEntries(std.p* entries)
        {
            // Each selection rebuilds both lists from scratch, so nothing from the previous
            // selection is left in them.
            m_lhsStyleList.Clear();
            m_rhsStyleList.Clear();
            int count = ElementDataHandler.GetItemNumber(entries);
            for (int i = 0; i < count; i++)
            {
                // With exactly two entries, the second goes to the right list so the two can be
                // compared. Any other count puts every style on the left; three styles give three
                // value columns.
                TSListEntry* entry = *ElementDataHandler.GetData(entries, i);
                (2 == count && 1 == i ? m_rhsStyleList : m_lhsStyleList).Add(TSListEntry.GetTextStyle(entry));
            }

            // A disabled box is also unchecked. Otherwise a check left from an earlier selection
            // would bring a library copy into the next load.
            m_checkBox.Enabled = EnableLibDiffCheckBox(entries);
            if (m_checkBox.Enabled)
                m_rhsStyleList.Add(TSListEntry.GetLibraryTextStyle(*ElementDataHandler.GetData(entries, 0)));
            else
                m_checkBox.Checked = false;

            LoadTextStyles(EnableComparisonMode(entries));
            SetSize(Width, Height);
        }

        /// <summary className="AdvancedPropertyGrid">
        /// Shows the left styles in a new pane; in modes 1 and 2 beside the right ones (the second style, or the
        /// library copy while the library box is checked), in mode 2 only the properties that differ.
        /// </summary>
        /// <param name="compare">true where the selection may be compared; false keeps the mode box at 0 and off</param>
        void LoadTextStyles(bool compare)
        {
            // Changing the index fires the mode handler, which reloads with compare true and
            // enables the box. The next line must come after this one so the box ends up disabled
            // again.
            if (!compare)
                m_modeCBox.SelectedIndex = 0;
            m_modeCBox.Enabled = compare;

            ECInstanceList leftList = m_enabler.GetInstances(m_lhsStyleList);
            ECInstanceList rightList = null;
            // Right column rule. With the box enabled, the right list holds the library copy of
            // the first entry and is shown only while the box is checked. With the box disabled,
            // it holds the second of two styles. Mode 0 never shows it.
            if (0 != m_modeCBox.SelectedIndex && 0 != m_rhsStyleList.Count && (m_checkBox.Checked || !m_checkBox.Enabled))
                rightList = m_enabler.GetInstances(m_rhsStyleList);

            // Each load builds a new pane rather than updating the one shown.
            AddPropertyPane(new TextStylePropertyPane(
                new ECInstanceListSet { leftList },
                null == rightList ? null : new ECInstanceListSet { rightList },
                GetFilterList(leftList, rightList),
                new ECMenuProviderList(),
                RequesterName,
                false, false, false, false, false,
                StateFileName,
                REFRESH_TIMEOUT_MILLISECONDS));
        }
    }
}
