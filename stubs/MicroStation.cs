// Stand-in for MicroStation, the CAD system that hosts the control: the Dialog Manager's control interfaces,
// the text style, and the Text Styles dialog's native list of selected entries. Not the real product.
using System;
using System.Runtime.InteropServices;

namespace Bentley.MicroStation
{
    /// <summary>A control hosted by the Dialog Manager (an IDS host item).</summary>
    public interface IDialogManagerControl
    {
        bool OnHostAllCreated(IntPtr pVoidMessage);
        bool OnHostDraw(IntPtr pVoidMessage);
        bool OnHostCreate(IntPtr pVoidMessage);
        bool OnHostDestroy(IntPtr pVoidMessage);
        bool OnHostAttach(IntPtr pVoidMessage);
        bool OnHostSetEnabledState(IntPtr pVoidMessage);
        bool OnHostMove(IntPtr pVoidMessage);
        bool OnHostHighlight(IntPtr pVoidMessage);
        bool OnHostActivate(IntPtr pVoidMessage);
        bool OnHostSetLabel(IntPtr pVoidMessage);
    }

    /// <summary>The value and the state of a hosted control.</summary>
    public interface IDialogManagerControlValue
    {
        bool OnHostGetValue(IntPtr pVoidMessage);
        bool OnHostSetValue(IntPtr pVoidMessage);
        bool OnHostGetState(IntPtr pVoidMessage);
        bool OnHostSetState(IntPtr pVoidMessage);
        bool OnHostStateChanged(IntPtr pVoidMessage);
        bool OnHostJournalState(IntPtr pVoidMessage);
        bool OnHostSynchronize(IntPtr pVoidMessage);
    }

    /// <summary>A hosted control hidden or covered, as on a tab that is not shown.</summary>
    public interface IDialogManagerControlTabs
    {
        bool OnHostHide(IntPtr pVoidMessage);
        bool OnHostObscured(IntPtr pVoidMessage);
        bool OnHostUnobscured(IntPtr pVoidMessage);
    }

    /// <summary>A user message to a hosted control.</summary>
    public interface IDialogManagerControlUser
    {
        bool OnHostUser(IntPtr pVoidMessage);
    }
}

namespace Bentley.Internal.MicroStation
{
    /// <summary>A text style and its settings.</summary>
    public class TextStyle
    {
        public string Name { get; set; }
        public string Font { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public bool Underline { get; set; }
        public double LineSpacing { get; set; }
        public int Color { get; set; }
    }
}

/// <summary>The dialog's native containers.</summary>
public static class std
{
    /// <summary>The selected entries: a count and an array of entry pointers.</summary>
    public unsafe struct p
    {
        internal int count;
        internal TSListEntry** items;
    }
}

/// <summary>One entry of the Text Styles dialog's list: its style and, where it differs, its library copy.</summary>
public unsafe struct TSListEntry
{
    IntPtr style, libraryCopy;
    uint mask;

    public static uint GetComparisonFlagsFromMask(TSListEntry* entry) { return entry->mask; }
    public static Bentley.Internal.MicroStation.TextStyle GetTextStyle(TSListEntry* entry) { return Target(entry->style); }
    public static Bentley.Internal.MicroStation.TextStyle GetLibraryTextStyle(TSListEntry* entry) { return Target(entry->libraryCopy); }

    static Bentley.Internal.MicroStation.TextStyle Target(IntPtr handle)
    {
        return (Bentley.Internal.MicroStation.TextStyle)GCHandle.FromIntPtr(handle).Target;
    }

    internal static TSListEntry* Create(Bentley.Internal.MicroStation.TextStyle style, Bentley.Internal.MicroStation.TextStyle libraryCopy)
    {
        TSListEntry* entry = (TSListEntry*)Marshal.AllocHGlobal(sizeof(TSListEntry));
        entry->style = GCHandle.ToIntPtr(GCHandle.Alloc(style));
        entry->libraryCopy = GCHandle.ToIntPtr(GCHandle.Alloc(libraryCopy));
        entry->mask = null == libraryCopy ? 0u : 16u; // 16: the style differs from its library copy
        return entry;
    }

    internal static void Free(TSListEntry* entry)
    {
        GCHandle.FromIntPtr(entry->style).Free();
        GCHandle.FromIntPtr(entry->libraryCopy).Free();
        Marshal.FreeHGlobal((IntPtr)entry);
    }
}

/// <summary>Reads, builds and frees the dialog's list of selected entries.</summary>
public static unsafe class ElementDataHandler
{
    public static int GetItemNumber(std.p* entries) { return entries->count; }
    public static TSListEntry** GetData(std.p* entries, int index) { return entries->items + index; }

    /// <summary>The host's list of styles; libraryCopies[i], where not null, is the differing library copy of styles[i].</summary>
    public static std.p* Create(Bentley.Internal.MicroStation.TextStyle[] styles, Bentley.Internal.MicroStation.TextStyle[] libraryCopies)
    {
        std.p* entries = (std.p*)Marshal.AllocHGlobal(sizeof(std.p));
        entries->count = styles.Length;
        entries->items = (TSListEntry**)Marshal.AllocHGlobal(styles.Length * sizeof(TSListEntry*));
        for (int i = 0; i < styles.Length; i++)
            entries->items[i] = TSListEntry.Create(styles[i], libraryCopies[i]);
        return entries;
    }

    public static void Free(std.p* entries)
    {
        for (int i = 0; i < entries->count; i++)
            TSListEntry.Free(entries->items[i]);
        Marshal.FreeHGlobal((IntPtr)entries->items);
        Marshal.FreeHGlobal((IntPtr)entries);
    }
}
