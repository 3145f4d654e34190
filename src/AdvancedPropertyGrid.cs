using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;

using Bentley.MicroStation;

using Bentley.Properties.Model;

using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;

namespace TextStyle
{
    /// <summary>
    /// The wrapper class to be used for the PropertyPane with the TextStyleObjPropertyEnabler
    /// </summary>
    public class TextStylePropertyPane : ECPropertyPane, IDisposable
    {
        /// <summary>
        /// Creates a new Text Style property.
        /// </summary>
        /// <param name="instanceListSetLeft">The left set of instances to use if any</param>
        /// <param name="instanceListSetRight">The right set of instances to use if any</param>
        /// <param name="filterList">The set of filters to apply to the instances.</param>
        /// <param name="menuProviderList">The set of menu extensions to apply to the property grids instances</param>
        /// <param name="requestor">The requestor for logging messages</param>
        /// <param name="showNullProperties">True to show properties that have null values</param>
        /// <param name="handleArrayCountChanges">True if you want to handle array count changes yourself</param>
        /// <param name="handleRefreshReloadChanges">True if you want to handle reload changes yourself</param>
        /// <param name="selectionModeLeft">True if you want to auto fill top calculator based on selection</param>
        /// <param name="selectionModeRight">True if you want to auto fill bottom calculator based on selection</param>
        /// <param name="stateFileName">The name of the file that save states get persisted to</param>
        /// <param name="refreshTimeout">The amount of time in milliseconds to wait with no changes before refreshing</param>
        public TextStylePropertyPane
        (
            ECInstanceListSet instanceListSetLeft,
            ECInstanceListSet instanceListSetRight,
            ECFilterList filterList,
            ECMenuProviderList menuProviderList,
            string requestor,
            bool showNullProperties,
            bool handleArrayCountChanges,
            bool handleRefreshReloadChanges,
            bool selectionModeLeft,
            bool selectionModeRight,
            string stateFileName,
            int refreshTimeout
        )
            : base
            (
                instanceListSetLeft,
                instanceListSetRight,
                filterList,
                menuProviderList,
                requestor,
                showNullProperties,
                handleArrayCountChanges,
                handleRefreshReloadChanges,
                selectionModeLeft,
                selectionModeRight,
                stateFileName,
                refreshTimeout
            )
        {

        }


        /// <summary>
        /// Clean up required for the property pane. This should be automatic.
        /// </summary>
        protected override void Dispose(bool t_disposing)
        {
            // The true branch runs on an explicit Dispose and the false branch runs on the
            // finalizer path. The base class is told which one it is in both cases.
            if (t_disposing)
            {
                // The finally block makes sure base.Dispose(true) runs even if cleanup placed in
                // this try block throws.
                try
                {
                }
                finally
                {
                    // In ALL instances where there are nested classes from different assemblies you must call the 
                    // base class or you will get a memory exception from C++.
                    base.Dispose(true);
                }
            }
            else
            {
                // On the finalizer path, managed objects may already be collected, so only the
                // base is called, with false.
                base.Dispose(false);
            }
        }
    }

    /// <summary>
    /// Our plug in for PME dialogs.
    /// </summary>
    public partial class AdvancedPropertyGrid : System.Windows.Forms.UserControl, IDialogManagerControl, IDialogManagerControlValue, IDialogManagerControlTabs, IDialogManagerControlUser
    {
        /// <summary>
        /// These sizes are in pixels and are shared by every instance. The pane is placed
        /// COMBOBOX_HEIGHT below the top, so changing that value moves the pane and shrinks its
        /// height.
        /// </summary>
        static int STYLEPANE_HEIGHT = 100;
        static int STYLEPANE_WIDTH  = 300;
        static int CHECKBOX_WIDTH   = 400;
        static int COMBOBOX_HEIGHT  = 30;
        static int COMBOBOX_WIDTH   = 300;
        static int REFRESH_TIMEOUT_MILLISECONDS = 0;

        /// <summary>
        /// Static fields hold one value for all grids in the process, not one per control.
        /// </summary>
        static string StateFileName;
        static string RequesterName;

        // ---
        #region Private Fields
        // ---

        /// <summary>
        /// The property pane that does the work.
        /// </summary>
        TextStylePropertyPane      m_stylePane;
        TextStyleObjPropertyEnabler m_enabler;

        /// <summary>
        /// A container used to make the size easy
        /// </summary>
        Panel                               m_Container  = null;

        FlowLayoutPanel                     m_comboPanel = null;
        ComboBox                            m_modeCBox   = null;

        CheckBox                            m_checkBox   = null;

        PropertyValueUIHandler              m_uiHandler  = null;

        /// <summary>
        /// These lists are readonly, so they are emptied with Clear rather than replaced.
        /// </summary>
        readonly List<Bentley.Internal.MicroStation.TextStyle> m_lhsStyleList = new List<Bentley.Internal.MicroStation.TextStyle>();
        readonly List<Bentley.Internal.MicroStation.TextStyle> m_rhsStyleList = new List<Bentley.Internal.MicroStation.TextStyle>();

        // ---
        #endregion
        #region Private Methods
        // ---

        ECFilterList GetFilterList(ECInstanceList leftList, ECInstanceList rightList)
        {
            // With no right-hand list there is nothing to compare against, so an empty filter list
            // is returned.
            ECFilterList filterList = new ECFilterList();
            if (null == rightList)
                return filterList;
            // Differences are computed only when the mode combo is at index 2. Every other index
            // returns the list without a differences filter.
            if (2 == m_modeCBox.SelectedIndex)
            {
                List<ECInstanceDifferences.DifferenceList> diffList = ECInstanceDifferences.GetDifferences(leftList, rightList);
                filterList.Add(new DifferencesFilter(diffList));
            }
            return filterList;
        }

        /// <summary>
        /// This method takes ownership of the pane and disposes the previous one. It must not be
        /// passed the current m_stylePane, because that pane would be disposed and then re-added.
        /// </summary>
        void AddPropertyPane(TextStylePropertyPane pane)
        {
            // Suspending layout stops the container from laying out between the remove and the
            // add, which would show an empty intermediate state.
            this.SuspendLayout();
            // As in OnHostUser, the old pane is taken out of the container before it is disposed.
            if (m_Container.Controls.Contains(m_stylePane))
            {
                m_Container.Controls.Remove(m_stylePane);    
            }
            if (null != m_stylePane)
            {
                m_stylePane.Dispose();
                m_stylePane = null;
            }
            m_stylePane = pane;
            // The minimum size keeps the pane at least 300 by 100 even when SetSize asks for less.
            m_stylePane.MinimumSize = new Size(STYLEPANE_WIDTH, STYLEPANE_HEIGHT);

            // The pane starts 4 pixels from the left and COMBOBOX_HEIGHT from the top, leaving the
            // top row clear for the combo panel.
            m_stylePane.Location = new Point(4, COMBOBOX_HEIGHT);

            m_Container.Controls.Add(m_stylePane);

            this.ResumeLayout();
        }

        /// <summary>
        /// The resize runs after the reload so that the pane current at that point gets the
        /// control's present width and height.
        /// </summary>
        void LibCheckBox_Changed(Object sender, EventArgs args)
        {
            LoadTextStyles(true);
            SetSize(Width, Height);
        }

        unsafe bool EnableComparisonMode(std.p* entries)
        {
            // With zero entries, comparison mode is always off.
            if (0 == ElementDataHandler.GetItemNumber(entries))
                return false;
    
            // Either bit 4 (value 16) of the first entry's comparison flags, or exactly two
            // entries, turns comparison mode on.
            return ((TSListEntry.GetComparisonFlagsFromMask(*ElementDataHandler.GetData(entries, 0)) & 16) != 0) ||
                (ElementDataHandler.GetItemNumber(entries) == 2);
        }

        unsafe bool EnableLibDiffCheckBox(std.p* entries)
        {
            // The library-difference check box applies only when exactly one entry is present.
            if (1 != ElementDataHandler.GetItemNumber(entries))
                return false;
            // Shifting right by 4 and masking with 1 tests the same bit as the & 16 in
            // EnableComparisonMode.
            return (((TSListEntry.GetComparisonFlagsFromMask(*ElementDataHandler.GetData(entries, 0)) >> 4) & 1) != 0);
        }

        #endregion


        // ---
        #region Public Methods and Overrides
        // ---


        /// <summary className="AdvancedPropertyGrid">
        /// Set the size of the user contol.
        /// </summary>
        /// <param name="width">The new width to use</param>
        /// <param name="height">The new height to use</param>
        public void SetSize(int width, int height)
        {
            // The container takes the full size, and the pane gets what remains below the combo
            // row.
            m_Container.Width = width;
            m_Container.Height = height;

            // m_stylePane is null before the first AddPropertyPane call and after OnHostUser, so
            // only the container is sized then.
            if (null != m_stylePane)
            {
                // The combo row height is taken off the pane height, so 400 becomes 370.
                m_stylePane.Height = height - COMBOBOX_HEIGHT;
                // The pane sits at x = 4, so a width of 300 gives 294 and the pane ends at 298,
                // leaving a 2 pixel margin on the right.
                m_stylePane.Width = width - 6;
            }
        }

        /// <summary className="AdvancedPropertyGrid">
        /// Called by DialogManager when all controls are created and the infrastructure is ready, but before any controls are activated. 
        /// </summary>
        /// <param name="pVoidMessage">message metadata</param>
        /// <returns> return true if handled (adding optional IDS host item)</returns>
        public virtual bool OnHostAllCreated(IntPtr pVoidMessage)
        {
            return false;
        }

        /// <summary className="AdvancedPropertyGrid">
        /// Request to draw the control.
        /// </summary>
        /// <param name="pVoidMessage">message metadata</param>
        /// <returns> return true if handled (adding optional IDS host item)</returns>
        public virtual bool OnHostDraw(IntPtr pVoidMessage)
        {
            // Refresh invalidates and repaints at once, and true tells the host that the draw was
            // handled here.
            this.Refresh();
            return true;
        }

        /// <summary className="AdvancedPropertyGrid">
        /// Called to create the control ahead of time.
        /// If control wasn't created at construction time of the IDS host element in DGN.
        /// Fill in all pointers, particularly the hWnd of the host.. As well as the size of the settings so the caller knows how much to read.  
        /// </summary>
        /// <param name="pVoidMessage">message metadata</param>
        /// <returns> ommit unless sent.</returns>
        public virtual bool OnHostCreate(IntPtr pVoidMessage)
        {
            return false;
        }

        /// <summary className="AdvancedPropertyGrid">
        /// Called to destroy the control ahead of time.
        /// If control wasn't created at construction time of the IDS host element in DGN.
        /// This will not be sent in all cases.  For example, if close button is present on a docked panel, it will delete the window without sending this message. 
        /// </summary>
        /// <param name="pVoidMessage">message metadata</param>
        /// <returns> ommit unless sent.</returns>
        public virtual bool OnHostDestroy(IntPtr pVoidMessage)
        {
            return false;
        }
        /// <summary className="AdvancedPropertyGrid">
        /// Request to attach the control to a new parent.
        /// Typically we attach a control to dialog and then pull it out and attach it to a docked panel.
        /// Infrastructure will automatically adjust the size, style, and parent on its own.
        /// </summary>
        /// <param name="pVoidMessage">message metadata</param>
        /// <returns> return true if handled (adding optional IDS host item)</returns>
        public virtual bool OnHostAttach(IntPtr pVoidMessage)
        {
            return false;
        }

        /// <summary className="AdvancedPropertyGrid">
        /// Called when a control is hidden by dialog manager.
        /// Could be because a window overlapped the dialog. The actual dialog visibility doesn't change though. 
        /// </summary>
        /// <param name="pVoidMessage">message metadata</param>
        /// <returns> return true if handled</returns>
        public virtual bool OnHostHide(IntPtr pVoidMessage)
        {
            return false;
        }


        /// <summary className="AdvancedPropertyGrid">
        /// Called to set the enable state of the control.
        /// How this state is actually used by a control is description dependant. 
        /// </summary>
        /// <param name="pVoidMessage">message metadata</param>
        /// <returns> return true if handled (adding optional IDS host item)</returns>
        public virtual bool OnHostSetEnabledState(IntPtr pVoidMessage)
        {
            return false;
        }

        /// <summary className="AdvancedPropertyGrid">
        /// Called to request a control be moved. 
        /// </summary>
        /// <param name="pVoidMessage">message metadata</param>
        /// <returns> return true if handled (adding optional IDS host item)</returns>
        public virtual bool OnHostMove(IntPtr pVoidMessage)
        {
            return false;
        }

        /// <summary className="AdvancedPropertyGrid">
        /// Requests a control to be highlighted. 
        /// </summary>
        /// <param name="pVoidMessage">message metadata</param>
        /// <returns> return true if handled (adding optional IDS host item)</returns>
        public virtual bool OnHostHighlight(IntPtr pVoidMessage)
        {
            return false;
        }

        /// <summary className="AdvancedPropertyGrid">
        /// Requests a control to be activated. For example, focus for numeric expression entry.  
        /// </summary>
        /// <param name="pVoidMessage">message metadata</param>
        /// <returns> return true if handled (adding optional IDS host item)</returns>
        public virtual bool OnHostActivate(IntPtr pVoidMessage)
        {
            return false;
        }

        /// <summary className="AdvancedPropertyGrid">
        /// Requests to set the label of the control. 
        /// </summary>
        /// <param name="pVoidMessage">message metadata</param>
        /// <returns> ommit unless used.</returns>
        public virtual bool OnHostSetLabel(IntPtr pVoidMessage)
        {
            return false;
        }

        /// <summary className="AdvancedPropertyGrid">
        /// Requests the value of the control. 
        /// </summary>
        /// <param name="pVoidMessage">message metadata</param>
        /// <returns> ommit unless sent. MdlTSGetValue for an example.</returns>
        public virtual bool OnHostGetValue(IntPtr pVoidMessage)
        {
            return false;
        }

        /// <summary className="AdvancedPropertyGrid">
        /// Requests to set the value of the control. 
        /// </summary>
        /// <param name="pVoidMessage">message metadata</param>
        /// <returns> return true if handled (adding optional IDS host item)</returns>
        public virtual bool OnHostSetValue(IntPtr pVoidMessage)
        {
            return false;
        }

        /// <summary className="AdvancedPropertyGrid">
        /// Called when low level state needs to be returned.
        /// I.e. Used for saving to tool settings or the external tool settings file.  
        /// </summary>
        /// <param name="pVoidMessage">message metadata</param>
        /// <returns> return true if handled (adding optional IDS host item)</returns>
        public virtual bool OnHostGetState(IntPtr pVoidMessage)
        {
            return false;
        }

        /// <summary className="AdvancedPropertyGrid">
        /// Called when low level state needs to be set.
        /// I.e. Used for loading tool settings or the external tool settings file.  
        /// </summary>
        /// <param name="pVoidMessage">message metadata</param>
        /// <returns> return true if handled (adding optional IDS host item)</returns>
        public virtual bool OnHostSetState(IntPtr pVoidMessage)
        {
            return false;
        }

        /// <summary className="AdvancedPropertyGrid">
        /// Called when a host state setting has changed.
        /// This message is called after SetState so any dependant can react to a set. 
        /// </summary>
        /// <param name="pVoidMessage">message metadata</param>
        /// <returns> return true if handled (adding optional IDS host item)</returns>
        public virtual bool OnHostStateChanged(IntPtr pVoidMessage)
        {
            return false;
        }

        /// <summary className="AdvancedPropertyGrid">
        /// Called when host state needs to be journaled.
        /// This is so it can be played back later or reset. 
        /// </summary>
        /// <param name="pVoidMessage">message metadata</param>
        /// <returns> return true if handled (adding optional IDS host item)</returns>
        public virtual bool OnHostJournalState(IntPtr pVoidMessage)
        {
            return false;
        }

        /// <summary className="AdvancedPropertyGrid">
        /// Called to request to have host state synchronized with IDS state. 
        /// </summary>
        /// <param name="pVoidMessage">message metadata</param>
        /// <returns> return true if handled (adding optional IDS host item)</returns>
        public virtual bool OnHostSynchronize(IntPtr pVoidMessage)
        {
            // This is the only host handler besides OnHostDraw and OnHostUser that reports true,
            // so the host treats synchronization as handled.
            return true;
        }

        /// <summary className="AdvancedPropertyGrid">
        /// Called when control is obscured, typically due to dragging another dialog on top being dragged on top of the IDS control. 
        /// </summary>
        /// <param name="pVoidMessage">message metadata</param>
        /// <returns> return true if handled (adding optional IDS host item)</returns>
        public virtual bool OnHostObscured(IntPtr pVoidMessage)
        {
            return false;
        }

        /// <summary className="AdvancedPropertyGrid">
        /// Called when control is unobscured, typically when the window moved by dragging is done. 
        /// </summary>
        /// <param name="pVoidMessage">message metadata</param>
        /// <returns> return true if handled (adding optional IDS host item)</returns>
        public virtual bool OnHostUnobscured(IntPtr pVoidMessage)
        {
            return false;
        }

        /// <summary className="AdvancedPropertyGrid">
        /// Called for a user message; releases the property pane and clears the style lists. 
        /// </summary>
        /// <param name="pVoidMessage">message metadata</param>
        /// <returns> true if message is understood and handled, false if not.</returns>
        public virtual bool OnHostUser(IntPtr pVoidMessage)
        {
            //Control must be removed otherwise the Dispose call fails.
            if(m_Container.Controls.Contains(m_stylePane))
            {
                m_Container.Controls.Remove(m_stylePane);
            }
            // The user message can arrive before any pane exists or more than once, so a null pane
            // is skipped.
            if (null != m_stylePane)
            {
                m_stylePane.Dispose();
                // Setting the field to null keeps a repeated message or a later AddPropertyPane
                // from disposing the same pane twice.
                m_stylePane = null;
            }

            // Both style lists are emptied together, so neither side keeps entries from the
            // released pane.
            m_lhsStyleList.Clear();
            m_rhsStyleList.Clear();
            return true;
        }

        #endregion


    }
}
