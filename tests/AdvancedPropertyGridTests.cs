/*
 * Drives AdvancedPropertyGrid through the same native entry list the host builds, then reads back
 * the rows of the ListView inside its pane. Each test starts from a new grid, and Select builds,
 * hands over and frees the entries just as the dialog does.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using TextStyle;
using Xunit;
using Style = Bentley.Internal.MicroStation.TextStyle;

public class AdvancedPropertyGridTests
{
    /// <summary>
    /// A and B differ only in Name and Height, so comparing them in mode 2 leaves exactly those two
    /// rows.
    /// </summary>
    static readonly Style A = new Style { Name = "A", Font = "Arial", Height = 1, Width = 1, Color = 3 };
    static readonly Style B = new Style { Name = "B", Font = "Arial", Height = 2, Width = 1, Color = 3 };

    // The dialog's part: hands the control its selected entries, as the host builds them.
    static unsafe void Select(AdvancedPropertyGrid grid, Style[] styles, params Style[] libraryCopies)
    {
        // Pads the copies with nulls to at least styles.Length so Create can read libraryCopies[i]
        // for every style; Select(grid, [A], B) passes [B, null].
        std.p* entries = ElementDataHandler.Create(styles, libraryCopies.Concat(new Style[styles.Length]).ToArray());
        grid.SetSelectedEntries(entries);
        ElementDataHandler.Free(entries);
    }

    /// <summary>
    /// Checks direct children before searching each child's subtree, and returns null when no
    /// control of type T exists.
    /// </summary>
    static T Find<T>(Control control) where T : Control
    {
        return control.Controls.OfType<T>().Concat(control.Controls.Cast<Control>().Select(Find<T>)).FirstOrDefault(found => null != found);
    }

    /// <summary>
    /// Each row is the property name followed by one value per shown instance; this throws when no
    /// ListView is found.
    /// </summary>
    static string[][] Rows(Control grid)
    {
        return Find<ListView>(grid).Items.Cast<ListViewItem>().Select(item => item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(sub => sub.Text).ToArray()).ToArray();
    }

    [Fact]
    public void OneStyleShowsEachOfItsProperties()
    {
        AdvancedPropertyGrid grid = new AdvancedPropertyGrid();
        Select(grid, new[] { A });
        Assert.Equal(new[] { "Name", "Font", "Height", "Width", "Bold", "Italic", "Underline", "LineSpacing", "Color" }, Rows(grid).Select(row => row[0]));
        Assert.Equal(new[] { "Name", "A" }, Rows(grid)[0]);
        Assert.False(Find<ComboBox>(grid).Enabled);
        Assert.False(Find<CheckBox>(grid).Enabled);
    }

    [Fact]
    public void TwoStylesAreComparedSideBySideInMode1()
    {
        AdvancedPropertyGrid grid = new AdvancedPropertyGrid();
        Select(grid, new[] { A, B });
        // In mode 0 only the left list, which holds A alone, is shown: the name column plus one
        // value.
        Assert.Equal(2, Rows(grid)[0].Length);
        // Changing the mode reloads with comparison on, so B becomes the right list and each row
        // gets a third column.
        Find<ComboBox>(grid).SelectedIndex = 1;
        Assert.Equal(9, Rows(grid).Length);
        Assert.Equal(new[] { "Height", "1", "2" }, Rows(grid)[2]);
        Assert.False(Find<CheckBox>(grid).Enabled);
    }

    [Fact]
    public void Mode2ListsOnlyTheDifferences()
    {
        AdvancedPropertyGrid grid = new AdvancedPropertyGrid();
        Select(grid, new[] { A, B });
        Find<ComboBox>(grid).SelectedIndex = 2;
        Assert.Equal(new[] { new[] { "Name", "A", "B" }, new[] { "Height", "1", "2" } }, Rows(grid));
    }

    [Fact]
    public void TheLibraryBoxComparesAStyleWithItsLibraryCopy()
    {
        AdvancedPropertyGrid grid = new AdvancedPropertyGrid();
        // The library copy differs from A only in Font.
        Select(grid, new[] { A }, new Style { Name = "A", Font = "Courier", Height = 1, Width = 1, Color = 3 });
        CheckBox libraryBox = Find<CheckBox>(grid);
        Assert.True(libraryBox.Enabled);
        // Mode 2 with the box unchecked still lists all nine rows of A alone.
        Find<ComboBox>(grid).SelectedIndex = 2;
        Assert.Equal(9, Rows(grid).Length);
        libraryBox.Checked = true;
        // Once the box is checked, the library copy is the right list, and Font is the only
        // property that differs.
        Assert.Equal(new[] { new[] { "Font", "Arial", "Courier" } }, Rows(grid));
        libraryBox.Checked = false;
        Assert.Equal(2, Rows(grid)[0].Length);
    }

    [Fact]
    public void HostMessagesAndSize()
    {
        AdvancedPropertyGrid grid = new AdvancedPropertyGrid();
        Select(grid, new[] { A });
        TextStylePropertyPane pane = Find<TextStylePropertyPane>(grid);
        grid.SetSize(500, 330);
        // The test expects the pane to be sized to 494 by 300 for a control of 500 by 330.
        Assert.Equal(new System.Drawing.Size(494, 300), pane.Size);
        Select(grid, new[] { B });
        // A new selection replaces the pane and disposes the previous one.
        Assert.True(pane.IsDisposed);

        Assert.True(grid.OnHostDraw(IntPtr.Zero));
        Assert.True(grid.OnHostSynchronize(IntPtr.Zero));
        Assert.False(grid.OnHostGetValue(IntPtr.Zero));
        pane = Find<TextStylePropertyPane>(grid);
        // The test expects OnHostUser to dispose the pane and remove it from the control.
        Assert.True(grid.OnHostUser(IntPtr.Zero));
        Assert.True(pane.IsDisposed);
        Assert.Null(Find<TextStylePropertyPane>(grid));
        Find<ComboBox>(grid).SelectedIndex = 1;
        // The reload after OnHostUser is expected to produce a pane with no rows.
        Assert.Empty(Rows(grid));
    }

    [Theory]
    [InlineData(0, false, false, false)]
    [InlineData(3, true, true, false)]
    [InlineData(3, false, false, false)]
    public void TheSelectionDecidesTheModesAndTheLibraryBox(int count, bool firstHasLibraryCopy, bool modes, bool libraryBox)
    {
        AdvancedPropertyGrid grid = new AdvancedPropertyGrid();
        // Only the first style gets the library copy B; with no entries, or without a copy, both
        // the mode box and the library box stay disabled.
        Select(grid, Enumerable.Repeat(A, count).ToArray(), firstHasLibraryCopy ? B : null);
        Assert.Equal(modes, Find<ComboBox>(grid).Enabled);
        Assert.Equal(libraryBox, Find<CheckBox>(grid).Enabled);
    }

    [Fact]
    public void ANewSelectionThatCannotBeComparedGoesBackToMode0AndUnchecksTheLibraryBox()
    {
        AdvancedPropertyGrid grid = new AdvancedPropertyGrid();
        Select(grid, new[] { A }, B);
        Find<ComboBox>(grid).SelectedIndex = 1;
        Find<CheckBox>(grid).Checked = true;
        // Mode 1 with the box checked shows A beside its library copy: three columns.
        Assert.Equal(3, Rows(grid)[0].Length);
        // B has no library copy, so the library box is disabled and unchecked and the mode falls
        // back to 0.
        Select(grid, new[] { B });
        Assert.Equal(0, Find<ComboBox>(grid).SelectedIndex);
        Assert.False(Find<CheckBox>(grid).Checked);
        Assert.Equal(new[] { "Name", "B" }, Rows(grid)[0]);
    }

    [Fact]
    public void TheExampleDialogHandsItsSelectionToTheControl()
    {
        TextStylesDialog dialog = new TextStylesDialog();
        // Index 2 is Note, the one style with a library copy, so the library box is enabled.
        dialog.StyleList.SetSelected(2, true);
        Assert.Equal(new[] { "Name", "Note" }, Rows(dialog.Grid)[0]);
        Assert.True(Find<CheckBox>(dialog.Grid).Enabled);
        dialog.StyleList.SetSelected(2, false);
        Assert.Null(Find<ListView>(dialog.Grid));
    }
}
