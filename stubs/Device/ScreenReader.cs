// Stands in for the phone's display: walks the pages the app shows (an alert on top, then a popup,
// then a modal page, then the main page) and writes what a user would see as text, one element a
// line. Runs on the UI thread.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using FFImageLoading.Forms;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using XamarinLibrary;

namespace DeviceStandIn
{
    internal class ScreenReader
    {
        private readonly ScreenModel _model = new ScreenModel();
        private string _lastLabel;
        private bool _searchShown;

        /// <summary>Views made for the items of a CollectionView, as its renderer would, kept while the item is in the list.</summary>
        private static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> ItemViews =
            new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();

        public static ScreenModel Read()
        {
            var reader = new ScreenReader();
            reader.ReadFront();
            return reader._model;
        }

        /// <summary>
        /// Only the topmost layer is read. With an alert open, the popup or page beneath it is left
        /// out, though on the phone it would stay visible behind the dialog.
        /// </summary>
        private void ReadFront()
        {
            var app = Application.Current;
            var dialogs = Headless.Dialogs;
            if (dialogs.Count > 0)
            {
                ReadDialog(dialogs[dialogs.Count - 1]);
                return;
            }

            var popups = PopupNavigation.Instance.PopupStack;
            if (popups.Count > 0)
            {
                var popup = popups[popups.Count - 1];
                ReadPage(popup, 0);
                AddLine(1, new Part { Text = "[outside]", Outside = popup }.Key("outside"));
                return;
            }

            if (app?.MainPage == null)
            {
                AddLine(0, new Part { Text = "(blank screen)" });
                return;
            }

            var modal = app.MainPage.Navigation.ModalStack;
            ReadPage(modal.Count > 0 ? modal[modal.Count - 1] : app.MainPage, 0);
        }

        private void ReadDialog(HeadlessDialog dialog)
        {
            var title = string.IsNullOrEmpty(dialog.Title) ? dialog.Kind : dialog.Kind + ": " + dialog.Title;
            AddLine(0, new Part { Text = "== " + title + " ==" });
            foreach (var text in SplitLines(dialog.Message))
                AddLine(1, new Part { Text = text }.Key(text));
            if (dialog.Kind == "prompt")
            {
                var field = new Part { Text = "<answer>: ", Dialog = dialog, IsField = true };
                field.FieldNames.Add("answer");
                field.FieldNames.Add(dialog.Title);
                field.FieldNames.Add(dialog.Message);
                AddLine(1, field);
            }
            var buttons = new Line { Indent = 1 };
            foreach (var button in dialog.Buttons ?? new string[0])
            {
                if (string.IsNullOrEmpty(button))
                    continue;
                var part = new Part { Text = "[" + button + "]", Dialog = dialog, DialogButton = button }.Key(button);
                if (dialog.Kind == "alert")
                    buttons.Parts.Add(part);
                else
                    AddLine(1, part);
            }
            if (buttons.Parts.Count > 0)
                _model.Lines.Add(buttons);
        }

        private void ReadPage(Page page, int indent)
        {
            switch (page)
            {
                case null:
                    return;
                case FlyoutPage flyout:
                    if (((IFlyoutPageController)flyout).ShouldShowSplitMode)
                    {
                        // Side by side: the list on the left, the map on the right.
                        AddLine(indent, new Part { Text = "-- flyout --" });
                        ReadPage(flyout.Flyout, indent);
                        AddLine(indent, new Part { Text = "-- detail --" });
                        ReadPage(flyout.Detail, indent);
                    }
                    else
                        ReadPage(flyout.IsPresented ? flyout.Flyout : flyout.Detail, indent);
                    return;
                case NavigationPage navigation:
                    ReadPage(navigation.CurrentPage ?? navigation.RootPage, indent);
                    return;
                case MultiPage<Page> multi:
                    ReadPage(multi.CurrentPage, indent);
                    return;
            }

            _lastLabel = null;
            ReadHeader(page, indent);
            if (page is ContentPage content)
                Walk(content.Content, indent + 1, null);
        }

        private void ReadHeader(Page page, int indent)
        {
            var line = new Line { Indent = indent };
            if (page.Parent is NavigationPage nav && nav.StackDepth > 1 && nav.CurrentPage == page)
                line.Prefix = "← ";
            else if (IsFlyoutDetail(page))
                line.Prefix = "≡ ";

            var title = page.Title;
            var titleView = page.Parent is NavigationPage ? NavigationPage.GetTitleView(page) : null;
            if (!string.IsNullOrEmpty(title) || titleView == null)
                line.Parts.Add(new Part { Text = "== " + (string.IsNullOrEmpty(title) ? "(" + page.GetType().Name.Split('`')[0] + ")" : title) + " ==" }.Key(title));
            if (titleView != null)
            {
                if (string.IsNullOrEmpty(title))
                    line.Prefix += "== ";
                Walk(titleView, indent, line);
            }

            // An open search box takes the whole toolbar.
            var search = _searchShown ? null : SearchBox.Find();
            foreach (var item in search != null ? Enumerable.Empty<ToolbarItem>() : ToolbarItemsOf(page))
            {
                var text = item.Text;
                if (string.IsNullOrEmpty(text))
                    text = ImageName(item.IconImageSource);
                if (string.IsNullOrEmpty(text))
                    continue;
                line.Parts.Add(new Part
                {
                    Text = "[" + text + "]" + (((IMenuItemController)item).IsEnabled ? "" : " (disabled)"),
                    ToolbarItem = item,
                }.Key(text).Key(WithoutExtension(text)));
            }

            // The toolbar's search box, shown once, on the first page of the screen.
            if (search != null)
            {
                _searchShown = true;
                var part = new Part { Text = "search: " + SearchBox.Query(search) + "|", IsField = true, SearchView = search };
                part.FieldNames.Add("search");
                line.Parts.Add(part);
            }
            _model.Lines.Add(line);
        }

        /// <summary>The detail of a flyout that is not shown beside it: its toolbar has the menu button.</summary>
        private static bool IsFlyoutDetail(Page page)
        {
            Element child = page;
            for (var parent = page.Parent; parent != null; child = parent, parent = parent.Parent)
            {
                if (parent is FlyoutPage flyout)
                    return flyout.Detail == child && !((IFlyoutPageController)flyout).ShouldShowSplitMode;
                if (!(parent is NavigationPage))
                    return false;
            }
            return false;
        }

        /// <summary>The toolbar shows the items of the page and of the pages holding it.</summary>
        private static IEnumerable<ToolbarItem> ToolbarItemsOf(Page page)
        {
            for (Element e = page; e is Page p; e = e.Parent)
                foreach (var item in p.ToolbarItems)
                    yield return item;
        }

        private void Walk(Element element, int indent, Line row)
        {
            if (element == null)
                return;
            // Only IsVisible, the layout bounds and zero-height grid rows hide a view here. A view
            // with Opacity 0, or one covered by a sibling, is still read, though the phone shows
            // nothing of it.
            if (element is VisualElement visual && (!visual.IsVisible || IsOutside(visual) || InCollapsedRow(visual)))
                return;

            switch (element)
            {
                case AnimatedButton animated:
                    Emit(AnimatedButtonPart(animated), indent, row);
                    return;
                case Button button:
                {
                    var text = !string.IsNullOrEmpty(button.Text) ? button.Text : ImageName(button.ImageSource) ?? NameOf(button) ?? "button";
                    Emit(new Part { Text = "[" + text + "]" + Disabled(button), Element = button }.Key(text).Key(WithoutExtension(text)).Key(NameOf(button)), indent, row);
                    return;
                }
                case ImageButton imageButton:
                {
                    var text = ImageName(imageButton.Source) ?? NameOf(imageButton) ?? "button";
                    Emit(new Part { Text = "[" + text + "]" + Disabled(imageButton), Element = imageButton }.Key(text).Key(WithoutExtension(text)).Key(NameOf(imageButton)), indent, row);
                    return;
                }
                case Label label:
                {
                    var text = LabelText(label);
                    if (text.Length == 0)
                        return;
                    Emit(new Part { Text = text, Element = label }.Key(text), indent, row);
                    _lastLabel = text;
                    return;
                }
                case Entry entry:
                {
                    var value = entry.Text ?? "";
                    if (entry.IsPassword)
                        value = new string('*', value.Length);
                    Emit(FieldPart(entry, entry.Placeholder, value), indent, row);
                    return;
                }
                case Switch toggle:
                    Emit(new Part { Text = toggle.IsToggled ? "(on)" : "(off)", Element = toggle, Glue = row != null }.Key(NameOf(toggle)), indent, row);
                    return;
                case DatePicker date:
                    Emit(FieldPart(date, null, date.Date.ToString(string.IsNullOrEmpty(date.Format) ? "d" : date.Format, CultureInfo.CurrentCulture)), indent, row);
                    return;
                case TimePicker time:
                    Emit(FieldPart(time, null, DateTime.Today.Add(time.Time).ToString(string.IsNullOrEmpty(time.Format) ? "t" : time.Format, CultureInfo.CurrentCulture)), indent, row);
                    return;
                case Image image:
                    EmitImage(image, image.Source, indent, row);
                    return;
                case CachedImage cached:
                    EmitImage(cached, cached.Source, indent, row);
                    return;
                case AgActivityIndicator indicator:
                {
                    // The dimmed overlay with a spinner and a line of text.
                    _model.Busy = true;
                    var texts = indicator.Descendants().OfType<Label>().Select(LabelText).Where(t => t.Length > 0);
                    Emit(new Part { Text = ("(loading... " + string.Join(" ", texts)).TrimEnd() + ")", Element = element }, indent, row);
                    return;
                }
                case ActivityIndicator spinner:
                    if (spinner.IsRunning)
                    {
                        _model.Busy = true;
                        Emit(new Part { Text = "(loading...)", Element = element }, indent, row);
                    }
                    return;
                case WebView web:
                    ReadWeb(web, indent, row);
                    return;
                case ListView list:
                    ReadList(list, indent, row);
                    return;
                case TableView table:
                    ReadTable(table, indent, row);
                    return;
                case ItemsView items:
                    ReadItems(items, indent, row);
                    return;
            }

            var children = element.LogicalChildren.OfType<View>().Where(v => v.IsVisible).ToList();
            if (element is Grid)
            {
                // Top to bottom, left to right, as the grid places them.
                children = children.OrderBy(Grid.GetRow).ThenBy(Grid.GetColumn).ToList();
            }
            if (row == null && IsOneLine(element, children))
            {
                var line = new Line { Indent = indent };
                foreach (var child in children)
                    Walk(child, indent, line);
                foreach (var part in line.Parts)
                    part.Glue = part.Element is Switch;
                if (line.Parts.Count > 0)
                    _model.Lines.Add(line);
                return;
            }
            foreach (var child in children)
                Walk(child, indent, row);
        }

        /// <summary>Laid out wholly beyond the edges of what holds it (a side panel parked off screen).</summary>
        /// <summary>A child of a grid row whose height is 0: nothing of it is seen.</summary>
        private static bool InCollapsedRow(VisualElement view)
        {
            if (!(view.Parent is Grid grid))
                return false;
            var row = Grid.GetRow(view);
            return row < grid.RowDefinitions.Count && grid.RowDefinitions[row].Height.IsAbsolute && grid.RowDefinitions[row].Height.Value == 0;
        }

        private static bool IsOutside(VisualElement view)
        {
            if (!(view.Parent is VisualElement parent) || parent is Page || view.Width <= 0 || view.Height <= 0 || parent.Width <= 0 || parent.Height <= 0)
                return false;
            double x = view.X + view.TranslationX, y = view.Y + view.TranslationY;
            return x >= parent.Width || x + view.Width <= 0 || y >= parent.Height || y + view.Height <= 0;
        }

        /// <summary>A short row of plain things (a label beside its switch, "From" with its date and time pickers) prints as one line.</summary>
        private static bool IsOneLine(Element element, List<View> children)
        {
            if (children.Count < 2 || children.Count > 5)
                return false;
            if (!children.All(c => c is Label || c is Switch || c is DatePicker || c is TimePicker || c is Entry))
                return false;
            if (element is StackLayout stack && stack.Orientation == StackOrientation.Horizontal)
                return true;
            return children.Count(c => c is Switch) == 1 && children.All(c => c is Label || c is Switch);
        }

        private Part AnimatedButtonPart(AnimatedButton button)
        {
            var text = button.TextButton;
            var image = ImageName(button.ImageButton);
            // The picture it shows now (the checked one while checked).
            var shown = button.IsVisibleImageButton ? ImageName(button.Descendants().OfType<Image>().FirstOrDefault()?.Source) : null;
            if (button.ExternalControl is Element external)
            {
                // The tile shown instead of the text (an icon with a caption, a partner card).
                var inner = new Line();
                var last = _lastLabel;
                Walk(external, 0, inner);
                _lastLabel = last;
                var shownText = string.Join(" ", inner.Parts.Where(p => p.Element is Label).Select(p => p.Text));
                if (!string.IsNullOrEmpty(shownText) || string.IsNullOrEmpty(text))
                    text = shownText;
            }
            if (string.IsNullOrEmpty(text))
                text = shown ?? image;
            var name = NameOf(button);
            if (string.IsNullOrEmpty(text))
                text = name ?? "button";
            // Checked (a selected tab): it shows its checked picture.
            var checkedImage = ImageName(button.ImageButtonChecked);
            var isChecked = checkedImage != null && checkedImage != image && shown == checkedImage;
            return new Part { Text = "[" + text + "]" + (isChecked ? "*" : "") + Disabled(button), Element = button }
                .Key(text).Key(image).Key(WithoutExtension(image)).Key(shown).Key(WithoutExtension(shown)).Key(name);
        }

        private Part FieldPart(View view, string placeholder, string value)
        {
            var name = NameOf(view);
            var shown = !string.IsNullOrEmpty(placeholder) ? placeholder : name ?? view.AutomationId ?? "entry";
            var part = new Part { Text = "<" + shown + ">: " + value + Disabled(view), Element = view, IsField = true };
            part.FieldNames.Add(placeholder);
            part.FieldNames.Add(name);
            part.FieldNames.Add(view.AutomationId);
            part.FieldNames.Add(_lastLabel);
            part.FieldNames.RemoveAll(string.IsNullOrEmpty);
            part.Key(shown);
            return part;
        }

        private void EmitImage(View view, ImageSource source, int indent, Line row)
        {
            var name = ImageName(source);
            if (string.IsNullOrEmpty(name))
                return;
            Emit(new Part { Text = "(img " + name + ")", Element = view, IsImage = true }.Key(name).Key(WithoutExtension(name)), indent, row);
        }

        /// <summary>
        /// The page is not rendered. Instead the reader shows the URL, the HTML with scripts,
        /// styles and tags removed and cut to 300 characters, and the last eight entries of the
        /// page's script list, none of which a phone screen would show.
        /// </summary>
        private void ReadWeb(WebView web, int indent, Line row)
        {
            var page = Headless.WebPage(web);
            var url = page?.Url ?? (web.Source as UrlWebViewSource)?.Url ?? (web.Source is HtmlWebViewSource ? "(html page)" : "(empty)");
            var part = new Part { Text = "web: " + url, Element = web };
            if (row != null)
            {
                Emit(part, indent, row);
                return;
            }
            AddLine(indent, part);
            var text = HtmlText(page?.Html ?? (web.Source as HtmlWebViewSource)?.Html);
            if (text.Length > 0)
                AddLine(indent + 1, new Part { Text = "text: " + Cut(text, 300), Element = web });
            var scripts = page?.Scripts?.ToList() ?? new List<string>();
            const int shown = 8;
            if (scripts.Count > shown)
                AddLine(indent + 1, new Part { Text = "(" + (scripts.Count - shown) + " earlier scripts)", Element = web });
            foreach (var script in scripts.Skip(Math.Max(0, scripts.Count - shown)))
                AddLine(indent + 1, new Part { Text = "js: " + Cut(OneLine(script), 160), Element = web });
        }

        /// <summary>
        /// Every row of the list is read, along with its header and footer, however long the list
        /// is. The phone would show only the rows that fit on screen until the list is scrolled.
        /// </summary>
        private void ReadList(ListView list, int indent, Line row)
        {
            if (row != null)
                return;
            if (list.HeaderElement is View header)
                Walk(header, indent, null);
            if (list.IsRefreshing)
            {
                _model.Busy = true;
                AddLine(indent, new Part { Text = "(refreshing...)", Element = list });
            }

            var items = list.TemplatedItems;
            int rows = 0;
            if (list.IsGroupingEnabled)
            {
                for (int g = 0; g < items.Count; g++)
                {
                    var group = ((ITemplatedItemsList<Cell>)items).GetGroup(g);
                    if (group.HeaderContent != null)
                        ReadCell(group.HeaderContent, indent + 1, "# ", new RowContext { List = list, Group = g });
                    for (int i = 0; i < group.Count; i++, rows++)
                        ReadCell(group[i], indent + 1, Selected(list, group[i]) ? "> " : "- ", new RowContext { List = list, Group = g, Index = i });
                }
            }
            else
            {
                var source = list.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                for (int i = 0; i < source.Count; i++, rows++)
                {
                    var cell = CellAt(list, i, source[i]);
                    ReadCell(cell, indent + 1, Selected(list, cell) ? "> " : "- ", new RowContext { List = list, Index = i });
                }
                if (RecycledCells.TryGetValue(list, out var cells) && cells.Count > source.Count)
                    cells.RemoveRange(source.Count, cells.Count - source.Count);
            }
            if (rows == 0 && !list.IsRefreshing)
                AddLine(indent + 1, new Part { Text = "(no rows)", Element = list });
            if (list.FooterElement is View footer)
                Walk(footer, indent, null);
        }

        /// <summary>Cells of recycling lists, one a row, as the list's renderer keeps them (rebound when the row's item changes).</summary>
        private static readonly ConditionalWeakTable<ListView, List<(DataTemplate Template, Cell Cell)>> RecycledCells =
            new ConditionalWeakTable<ListView, List<(DataTemplate Template, Cell Cell)>>();

        /// <summary>
        /// The cell showing row index. A list that keeps its cells (RetainElement) has them in TemplatedItems; a
        /// recycling list makes a new one there at each call, so the cell made for a row is kept here and given
        /// the row's new item when it changes, as the renderer recycles its row views.
        /// </summary>
        private static Cell CellAt(ListView list, int index, object item)
        {
            if ((list.CachingStrategy & ListViewCachingStrategy.RecycleElement) == 0)
                return list.TemplatedItems[index];
            var cells = RecycledCells.GetOrCreateValue(list);
            var template = list.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : list.ItemTemplate;
            while (cells.Count <= index)
                cells.Add((null, null));
            var (kept, cell) = cells[index];
            if (cell == null || kept != template)
            {
                cell = list.TemplatedItems.CreateContent(index, item);
                cells[index] = (template, cell);
            }
            else if (!ReferenceEquals(cell.BindingContext, item))
                cell.BindingContext = item;
            return cell;
        }

        private static bool Selected(ListView list, Cell cell) =>
            list.SelectedItem != null && Equals(list.SelectedItem, cell.BindingContext);

        private void ReadTable(TableView table, int indent, Line row)
        {
            if (row != null)
                return;
            var model = ((ITableViewController)table).Model;
            for (int s = 0; s < model.GetSectionCount(); s++)
            {
                var title = model.GetSectionTitle(s);
                if (!string.IsNullOrEmpty(title))
                    AddLine(indent + 1, new Part { Text = "# " + title }.Key(title));
                for (int r = 0; r < model.GetRowCount(s); r++)
                    ReadCell(model.GetCell(s, r), indent + 1, "- ", new RowContext { Table = table, Section = s, Index = r });
            }
        }

        private void ReadCell(Cell cell, int indent, string prefix, RowContext context)
        {
            if (cell == null)
                return;
            context.Cell = cell;
            var line = new Line { Indent = indent, Prefix = prefix, Separator = " | ", Row = context };
            switch (cell)
            {
                case ViewCell viewCell:
                    Walk(viewCell.View, indent, line);
                    break;
                case SwitchCell switchCell:
                    Emit(new Part { Text = switchCell.Text ?? "", Element = cell }.Key(switchCell.Text), indent, line);
                    Emit(new Part { Text = switchCell.On ? "(on)" : "(off)", Element = cell, Glue = true }, indent, line);
                    break;
                case EntryCell entryCell:
                {
                    var part = new Part { Text = "<" + (entryCell.Placeholder ?? entryCell.Label) + ">: " + entryCell.Text, Element = cell, IsField = true };
                    part.FieldNames.Add(entryCell.Label);
                    part.FieldNames.Add(entryCell.Placeholder);
                    part.FieldNames.RemoveAll(string.IsNullOrEmpty);
                    Emit(part, indent, line);
                    break;
                }
                case TextCell textCell:
                    if (!string.IsNullOrEmpty(textCell.Text))
                        Emit(new Part { Text = textCell.Text, Element = cell }.Key(textCell.Text), indent, line);
                    if (!string.IsNullOrEmpty(textCell.Detail))
                        Emit(new Part { Text = textCell.Detail, Element = cell }.Key(textCell.Detail), indent, line);
                    break;
            }
            FinishRow(line);
            if (!cell.IsEnabled)
                line.Parts.Add(new Part { Text = "(disabled)", Row = context });
            _model.Lines.Add(line);
        }

        /// <summary>Pictures in a row are left out when the row has text; a row of only pictures shows their names.</summary>
        private static void FinishRow(Line line)
        {
            if (line.Parts.Any(p => !p.IsImage))
                line.Parts.RemoveAll(p => p.IsImage);
            if (line.Parts.Count == 0)
                line.Parts.Add(new Part { Text = "(empty row)", Row = line.Row });
            else
                line.Parts[0].Glue = false;
        }

        private void ReadItems(ItemsView items, int indent, Line row)
        {
            if (row != null || items.ItemsSource == null)
                return;
            var views = ItemViews.GetOrCreateValue(items);
            var seen = new HashSet<object>(ReferenceEqualityComparer.Instance);
            var layout = (items as StructuredItemsView)?.ItemsLayout;
            // A grid or horizontal layout prints all of its items on one line. A vertical
            // GridItemsLayout on the phone would instead wrap them into rows of Span items, and a
            // horizontal list would show only those that fit across.
            var across = layout is GridItemsLayout || (layout as LinearItemsLayout)?.Orientation == ItemsLayoutOrientation.Horizontal;
            var acrossLine = new Line { Indent = indent };
            int index = 0;
            foreach (var item in items.ItemsSource.Cast<object>().ToList())
            {
                if (item == null)
                    continue;
                seen.Add(item);
                if (!views.TryGetValue(item, out var view))
                {
                    view = MakeItemView(items, item);
                    views[item] = view;
                }
                var context = new RowContext { Items = items, Item = item, ItemView = view, Index = index++ };
                var selected = items is SelectableItemsView selectable && Equals(selectable.SelectedItem, item);
                var line = new Line { Indent = indent + 1, Prefix = selected ? "> " : "- ", Separator = " | ", Row = context };
                Walk(view, indent, line);
                FinishRow(line);
                if (across)
                {
                    if (selected)
                        line.Parts[0].Text = "> " + line.Parts[0].Text;
                    acrossLine.Parts.AddRange(line.Parts);
                }
                else
                    _model.Lines.Add(line);
            }
            foreach (var gone in views.Keys.Where(k => !seen.Contains(k)).ToList())
            {
                items.RemoveLogicalChild(views[gone]);
                views.Remove(gone);
            }
            if (acrossLine.Parts.Count > 0)
                _model.Lines.Add(acrossLine);
        }

        /// <summary>What the CollectionView's renderer does for an item: the template's view bound to it.</summary>
        private static View MakeItemView(ItemsView items, object item)
        {
            var template = items.ItemTemplate;
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, items);
            var view = template?.CreateContent() as View ?? new Label { Text = item.ToString() };
            view.BindingContext = item;
            items.AddLogicalChild(view);
            return view;
        }

        private void Emit(Part part, int indent, Line row)
        {
            if (row != null)
            {
                part.Row = row.Row;
                row.Parts.Add(part);
            }
            else
                AddLine(indent, part);
        }

        private void AddLine(int indent, Part part)
        {
            var line = new Line { Indent = indent };
            line.Parts.Add(part);
            _model.Lines.Add(line);
        }

        private static string Disabled(VisualElement element) => element.IsEnabled ? "" : " (disabled)";

        internal static string LabelText(Label label)
        {
            string text = label.Text;
            if (string.IsNullOrEmpty(text) && label.FormattedText != null)
                text = string.Concat(label.FormattedText.Spans.Select(s => s.Text));
            return OneLine(text ?? "");
        }

        private static IEnumerable<string> SplitLines(string text) =>
            (text ?? "").Split('\n').Select(t => t.Trim()).Where(t => t.Length > 0);

        private static string OneLine(string text) =>
            string.Join(" / ", (text ?? "").Split('\n').Select(t => t.Trim()).Where(t => t.Length > 0));

        private static string Cut(string text, int length) =>
            text.Length <= length ? text : text.Substring(0, length) + "...";

        /// <summary>
        /// Only file, URI and font sources give a name; a font source gives its glyph. A stream or
        /// any other source gives null, so EmitImage leaves such a picture out even though the
        /// phone would draw it.
        /// </summary>
        internal static string ImageName(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file:
                    return string.IsNullOrEmpty(file.File) ? null : System.IO.Path.GetFileName(file.File);
                case UriImageSource uri:
                    return uri.Uri?.Segments.LastOrDefault();
                case FontImageSource font:
                    return font.Glyph;
                default:
                    return null;
            }
        }

        internal static string WithoutExtension(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            var dot = name.LastIndexOf('.');
            return dot > 0 ? name.Substring(0, dot) : name;
        }

        private static string HtmlText(string html)
        {
            if (string.IsNullOrEmpty(html))
                return "";
            var text = Regex.Replace(html, @"<(script|style|head)\b.*?</\1\s*>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<[^>]*>", " ");
            text = WebUtility.HtmlDecode(text);
            return Regex.Replace(text, @"\s+", " ").Trim();
        }

        private static readonly Dictionary<Type, FieldInfo[]> Fields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>The x:Name of a view: the field of the page or view that holds it.</summary>
        internal static string NameOf(Element element)
        {
            // XAML compiled views carry their x:Name as StyleId.
            if (!string.IsNullOrEmpty(element.StyleId))
                return element.StyleId;
            for (var owner = element.Parent; owner != null; owner = owner.Parent)
            {
                foreach (var field in FieldsOf(owner.GetType()))
                    if (field.FieldType.IsInstanceOfType(element) && ReferenceEquals(field.GetValue(owner), element))
                        return field.Name;
            }
            return null;
        }

        private static FieldInfo[] FieldsOf(Type type)
        {
            lock (Fields)
            {
                if (!Fields.TryGetValue(type, out var fields))
                {
                    var list = new List<FieldInfo>();
                    for (var t = type; t != null && t.Assembly != typeof(Element).Assembly; t = t.BaseType)
                        list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly)
                            .Where(f => typeof(Element).IsAssignableFrom(f.FieldType)));
                    Fields[type] = fields = list.ToArray();
                }
                return fields;
            }
        }
    }
}
