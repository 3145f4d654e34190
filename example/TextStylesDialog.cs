// The start: a window that plays MicroStation's Text Styles dialog around the real control. It lists a few
// text styles; "Note" has a copy in the DGN library that differs from it.
using System;
using System.Linq;
using System.Windows.Forms;
using TextStyle;
using Style = Bentley.Internal.MicroStation.TextStyle;

public class TextStylesDialog : Form
{
    /// <summary>
    /// MultiExtended lets several styles be picked at once; DisplayMember shows each style's Name,
    /// and HandOnSelection casts the selected items back to Style.
    /// </summary>
    public readonly ListBox StyleList = new ListBox { Dock = DockStyle.Left, SelectionMode = SelectionMode.MultiExtended, DisplayMember = "Name" };
    public readonly AdvancedPropertyGrid Grid = new AdvancedPropertyGrid { Dock = DockStyle.Fill };

    /// <summary>
    /// Only m_note is in the list; m_noteInLibrary is its library copy, differing in Height, Width
    /// and Underline, and HandOnSelection matches the two by reference.
    /// </summary>
    readonly Style m_note = new Style { Name = "Note", Font = "Courier", Height = 0.8, Width = 0.8, Italic = true, Color = 2 };
    readonly Style m_noteInLibrary = new Style { Name = "Note", Font = "Courier", Height = 1, Width = 1, Italic = true, Underline = true, Color = 2 };

    public TextStylesDialog()
    {
        Text = "Text Styles";
        Size = new System.Drawing.Size(800, 400);
        StyleList.Items.AddRange(new object[]
        {
            new Style { Name = "Standard", Font = "Arial", Height = 1, Width = 1, LineSpacing = 0.5 },
            new Style { Name = "Title", Font = "Arial", Height = 3, Width = 3, Bold = true, LineSpacing = 1.5, Color = 1 },
            m_note
        });
        Grid.Resize += (sender, args) => Grid.SetSize(Grid.Width, Grid.Height);
        StyleList.SelectedIndexChanged += (sender, args) => HandOnSelection();
        Controls.Add(Grid);
        Controls.Add(StyleList);
        // Closing makes the same zero-pointer OnHostUser call as an empty selection.
        FormClosed += (sender, args) => Grid.OnHostUser(IntPtr.Zero);
    }

    unsafe void HandOnSelection()
    {
        Style[] styles = StyleList.SelectedItems.Cast<Style>().ToArray();
        if (0 == styles.Length)
        {
            Grid.OnHostUser(IntPtr.Zero);
            return;
        }
        // The copies array runs parallel to styles: selecting Standard and Note gives [null,
        // m_noteInLibrary], so only Note's entry carries a library copy.
        std.p* entries = ElementDataHandler.Create(styles, styles.Select(style => style == m_note ? m_noteInLibrary : null).ToArray());
        Grid.SetSelectedEntries(entries);
        // The entries and their handles are released right after the call, so the grid must keep
        // the styles it read, not the pointer.
        ElementDataHandler.Free(entries);
    }

    [STAThread]
    static void Main()
    {
        Application.Run(new TextStylesDialog());
    }
}
