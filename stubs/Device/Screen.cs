// Stands in for the phone's screen: what the user sees, as lines of text, and for each piece of
// text the thing a finger on it would touch. Built from the Forms pages the app shows; nothing is
// rendered.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace DeviceStandIn
{
    /// <summary>One piece of text on the screen and what it belongs to.</summary>
    internal class Part
    {
        /// <summary>As printed.</summary>
        public string Text;
        /// <summary>What a command names it by (the text without brackets, a file name without extension...).</summary>
        public List<string> Keys = new List<string>();
        /// <summary>Printed right after the previous part with a space (a switch beside its label).</summary>
        public bool Glue;
        /// <summary>A picture: left out of a row that has text.</summary>
        public bool IsImage;

        public Element Element;
        public ToolbarItem ToolbarItem;
        public HeadlessDialog Dialog;
        public string DialogButton;
        public PopupPage Outside;

        /// <summary>The row it sits in: a ListView row, a TableView cell or an item of a CollectionView.</summary>
        public RowContext Row;

        /// <summary>An input the user can type into (Entry, Editor, SearchBar, pickers, a prompt).</summary>
        public bool IsField;
        public List<string> FieldNames = new List<string>();
        /// <summary>The open search box of the toolbar.</summary>
        public object SearchView;

        public Part Key(string key)
        {
            if (!string.IsNullOrWhiteSpace(key) && !Keys.Contains(key.Trim()))
                Keys.Add(key.Trim());
            return this;
        }
    }

    internal class RowContext
    {
        public Cell Cell;
        public ListView List;
        public int Group = -1;
        public int Index = -1;
        public TableView Table;
        public int Section = -1;
        public ItemsView Items;
        public object Item;
        public View ItemView;

        /// <summary>The top view of the row: nothing above it belongs to the row.</summary>
        public Element Root => (Element)ItemView ?? (Cell as ViewCell)?.View;
    }

    internal class Line
    {
        public int Indent;
        public string Prefix = "";
        public string Separator = "  ";
        public List<Part> Parts = new List<Part>();
        public RowContext Row;

        public string Text
        {
            get
            {
                var sb = new StringBuilder();
                sb.Append(new string(' ', Indent * 2)).Append(Prefix);
                for (int i = 0; i < Parts.Count; i++)
                {
                    if (i > 0)
                        sb.Append(Parts[i].Glue ? " " : Separator);
                    sb.Append(Parts[i].Text);
                }
                return sb.ToString();
            }
        }
    }

    /// <summary>The screen at one moment.</summary>
    internal class ScreenModel
    {
        public List<Line> Lines = new List<Line>();
        /// <summary>A loading indicator is shown or a list is refreshing.</summary>
        public bool Busy;

        public IEnumerable<Part> Parts => Lines.SelectMany(l => l.Parts);

        public string Text => string.Join(Environment.NewLine, Lines.Select(l => l.Text));
    }
}
