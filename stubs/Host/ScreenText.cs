// Stand-in for the phone's screen and touch input: the page on top shown as text, each thing the
// user can touch numbered, and a touch doing what the platform does when it is touched.
using System.Collections;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Acr.UserDialogs;
using CommunityToolkit.Maui.Alerts;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Devices;
using Plugin.Fingerprint;

namespace DralaNor.Host
{
    public partial class AndroidHost
    {
        // What each number of the last screen stands for: an element, or a list item.
        readonly List<(string Text, object Target)> touchable = new();
        int openedShown;

        public string Screen() => Screen(null);

        string Screen(string note)
        {
            var text = new StringBuilder();
            dispatcher.Invoke(() =>
            {
                PageText(text);
                Notices(text);
            });
            if (note != null)
                text.AppendLine("! " + note);
            return text.ToString();
        }

        // The page on top and what shows over it, each thing that can be touched numbered.
        void PageText(StringBuilder text)
        {
            touchable.Clear();
            var page = CurrentPage(Window.Navigation.ModalStack.LastOrDefault() ?? Window.Page);
            var stack = string.Join(" > ", Window.Page is NavigationPage nav ? nav.Navigation.NavigationStack.Select(p => p.GetType().Name) : new[] { Window.Page?.GetType().Name });
            text.AppendLine($"=== {page?.GetType().Name} \"{page?.Title}\"{(Window.Navigation.ModalStack.Count > 0 ? " (modal)" : "")}   [{stack}]");
            // The toolbar is on the navigation bar: a page that hides it shows none.
            if (NavigationPage.GetHasNavigationBar(page))
                foreach (var item in page.ToolbarItems)
                    Touchable(text, "", "toolbar " + (item.Text is { Length: > 0 } ? Quote(item.Text) : "[" + ImageName(item.IconImageSource) + "]"), item);
            if (NavigationPage.GetTitleView(page) is View titleView)
                Walk(text, titleView, "", false);
            Walk(text, page, "", false);
            foreach (var dialog in dialogs.Take(1))
                text.AppendLine(dialog switch
                {
                    AlertArguments a => $"! alert {Quote(a.Title)}: {Quote(a.Message)}  (answer yes = {Quote(a.Accept ?? a.Cancel)}{(a.Accept != null ? ", no = " + Quote(a.Cancel) : "")})",
                    ActionSheetArguments s => $"! choose {Quote(s.Title)}: {string.Join(" | ", s.Buttons.Append(s.Destruction).Where(b => b != null).Select(Quote))}  (answer ITEM, no = {Quote(s.Cancel)})",
                    PromptArguments p => $"! prompt {Quote(p.Title)}: {Quote(p.Message)}  (answer TEXT)",
                    _ => "",
                });
            if (CrossFingerprint.Pending is { } finger)
                text.AppendLine($"! fingerprint {Quote(finger.Title)}: {Quote(finger.Reason)}  (answer yes|no)");
            if (UserDialogs.LoadingTitle != null)
                text.AppendLine($"! loading {Quote(UserDialogs.LoadingTitle)}");
            if (Snackbar.Current is { } snackbar)
                Touchable(text, "", $"! snackbar {Quote(snackbar.Text)} action {Quote(snackbar.ActionButtonText)}", snackbar);
        }

        // What the phone reports aside: what was opened, and what the app left unhandled.
        void Notices(StringBuilder text)
        {
            lock (Opened)
                for (; openedShown < Opened.Count; openedShown++)
                    text.AppendLine("! opened " + Opened[openedShown]);
            while (dispatcher.Errors.TryDequeue(out var error))
                text.AppendLine("! error " + error.GetBaseException().GetType().Name + ": " + error.GetBaseException().Message
                    + " " + error.GetBaseException().StackTrace?.Split('\n').FirstOrDefault(l => l.Contains(" DralaNor."))?.Trim());
        }

        static Page CurrentPage(Page page) => page switch
        {
            FlyoutPage flyout => CurrentPage(flyout.IsPresented ? flyout.Flyout : flyout.Detail),
            IPageContainer<Page> container when container.CurrentPage != null => CurrentPage(container.CurrentPage),
            _ => page,
        };

        static string Quote(string s) => s == null ? "\"\"" : "\"" + s.Replace("\n", " ").Trim() + "\"";

        void Touchable(StringBuilder text, string indent, string line, object target)
        {
            if (target is VisualElement element && focusable.TryAdd(element, null))
                element.FocusChangeRequested += (_, request) => Focus(element, request);
            touchable.Add((line, target));
            text.AppendLine($"{indent}[{touchable.Count}] {line}");
        }

        static bool Tappable(Element element) =>
            element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        // Moved out of the screen (a side menu slid away): the phone does not show it.
        static bool Hidden(VisualElement element)
        {
            var display = DeviceDisplay.MainDisplayInfo;
            return !element.IsVisible || element.Opacity <= 0
                || Math.Abs(element.TranslationX) >= display.Width / display.Density
                || Math.Abs(element.TranslationY) >= display.Height / display.Density;
        }

        static string LabelText(Label label) =>
            label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;

        static string ImageName(ImageSource source) => source switch
        {
            FileImageSource file => file.File,
            UriImageSource uri => uri.Uri?.ToString(),
            null => null,
            _ => source.GetType().Name,
        };

        // The texts inside an element, for the line of a tappable area or a list item.
        static string Summary(Element element)
        {
            if (element is VisualElement visual && Hidden(visual))
                return null;
            var own = element switch
            {
                Label label => LabelText(label),
                Button button => button.Text,
                InputView input => input.Text,
                Image image when Tappable(image) => "[" + ImageName(image.Source) + "]",
                _ => null,
            };
            var texts = ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>().Select(Summary);
            return string.Join(" | ", texts.Prepend(own).Where(t => !string.IsNullOrWhiteSpace(t)).Select(t => t.Replace("\n", " ").Trim()));
        }

        void Walk(StringBuilder text, Element element, string indent, bool summarised)
        {
            if (element is VisualElement visual && Hidden(visual))
                return;
            var tappable = Tappable(element);
            var enabled = element is not VisualElement ve || ve.IsEnabled ? "" : " (disabled)";
            switch (element)
            {
                case Label label when !tappable:
                    if (!summarised && !string.IsNullOrWhiteSpace(LabelText(label)))
                        text.AppendLine($"{indent}{Quote(LabelText(label))}");
                    return;
                case XCalendar.Maui.Views.DayView day:
                    // A calendar day as its style shows it: bookable (marked), greyed (unmarked), selected or today.
                    var state = day.Style == null ? "" : day.Style == day.SelectedStyle ? " (selected)" : day.Style == day.CurrentMonthStyle ? " (marked)"
                        : day.Style == day.TodayStyle ? " (today)" : day.Style == day.InvalidStyle ? " (unmarked)" : "";
                    Touchable(text, indent, $"day {Quote(day.Text)}{state}{enabled}", day);
                    return;
                case Button button:
                    Touchable(text, indent, $"button {Quote(button.Text)}{enabled}", button);
                    return;
                case ImageButton imageButton:
                    Touchable(text, indent, $"imagebutton [{ImageName(imageButton.Source)}]{enabled}", imageButton);
                    return;
                case Entry entry:
                    Touchable(text, indent, $"entry {Quote(entry.Placeholder)}: {(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : Quote(entry.Text))}{enabled}", entry);
                    return;
                case InputView input:
                    Touchable(text, indent, $"{input.GetType().Name.ToLowerInvariant()} {Quote(input.Placeholder)}: {Quote(input.Text)}{enabled}", input);
                    return;
                case Picker picker:
                    Touchable(text, indent, $"picker {Quote(picker.Title)}: {Quote(picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : null)} of ({string.Join(" | ", picker.Items)}){enabled}", picker);
                    return;
                case DatePicker datePicker:
                    Touchable(text, indent, $"date {datePicker.Date:yyyy-MM-dd}{enabled}", datePicker);
                    return;
                case Switch toggle:
                    Touchable(text, indent, $"switch {(toggle.IsToggled ? "on" : "off")}{enabled}", toggle);
                    return;
                case CheckBox check:
                    Touchable(text, indent, $"checkbox {(check.IsChecked ? "on" : "off")}{enabled}", check);
                    return;
                case WebView web:
                    var html = web.Source is HtmlWebViewSource source ? Regex.Replace(source.Html ?? "", "<[^>]*>", " ") : (web.Source as UrlWebViewSource)?.Url;
                    text.AppendLine($"{indent}web {Quote(Regex.Replace(System.Net.WebUtility.HtmlDecode(html ?? ""), "\\s+", " "))}");
                    return;
                case ListView list:
                    WalkList(text, list, indent);
                    return;
                case ItemsView items:
                    WalkItems(text, items, indent);
                    return;
            }
            if (tappable)
            {
                Touchable(text, indent, $"tap {Quote(Summary(element))}{enabled}", element);
                indent += "  ";
                summarised = true;
            }
            foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>())
                Walk(text, child, indent, summarised);
        }

        void WalkList(StringBuilder text, ListView list, string indent)
        {
            var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            for (var i = 0; i < cells.Count; i++)
            {
                var cell = cells[i];
                var view = (cell as ViewCell)?.View;
                var line = cell is TextCell textCell ? string.Join(" | ", new[] { textCell.Text, textCell.Detail }.Where(t => t != null)) : Summary(view);
                Touchable(text, indent, $"item {Quote(line)}{(Equals(list.SelectedItem, cell.BindingContext) ? " (selected)" : "")}", (list, i, cell));
                if (view != null)
                    Walk(text, view, indent + "  ", true);
            }
        }

        // The platform grants the app's Focus() and Unfocus(); one element has the focus at a time.
        readonly System.Runtime.CompilerServices.ConditionalWeakTable<VisualElement, object> focusable = new();
        VisualElement focused;

        void Focus(VisualElement element, VisualElement.FocusRequestArgs request)
        {
            if (request.Focus && focused != element && focused?.IsFocused == true)
                ((IView)focused).IsFocused = false;
            focused = request.Focus ? element : null;
            ((IView)element).IsFocused = request.Focus;
            request.Result = true;
        }

        // A CollectionView item's view is made from its template once, as the platform would.
        readonly System.Runtime.CompilerServices.ConditionalWeakTable<object, View> itemViews = new();

        void WalkItems(StringBuilder text, ItemsView items, string indent)
        {
            // Makes a view for every item in ItemsSource, where the platform makes views only for
            // items scrolled into sight.
            foreach (var item in items.ItemsSource ?? Array.Empty<object>())
            {
                if (!itemViews.TryGetValue(item, out var view))
                {
                    var template = items.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, items) : items.ItemTemplate;
                    view = template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
                    view.BindingContext = item;
                    items.AddLogicalChild(view);
                    itemViews.Add(item, view);
                }
                var selected = items is SelectableItemsView selectable && (Equals(selectable.SelectedItem, item) || selectable.SelectedItems?.Contains(item) == true);
                Touchable(text, indent, $"item {Quote(Summary(view))}{(selected ? " (selected)" : "")}", (items, item));
                Walk(text, view, indent + "  ", true);
            }
        }

        string Act(string verb, string which, string value)
        {
            // A number, or a text ("quoted" when it is a number too): the whole text first, then a part.
            var key = verb == "tap" ? (which + " " + value).Trim() : which;
            if (!int.TryParse(key, out _) || touchable.Count == 0)
                PageText(new StringBuilder());
            var index = int.TryParse(key, out var number) ? number - 1
                : touchable.FindIndex(t => t.Text.Contains("\"" + key.Trim('"') + "\"", StringComparison.OrdinalIgnoreCase));
            if (index < 0)
                index = touchable.FindIndex(t => t.Text.Contains(key.Trim('"'), StringComparison.OrdinalIgnoreCase));
            if (index < 0 || index >= touchable.Count)
                return $"nothing to {verb} at {key}";
            var target = touchable[index].Target;
            if (target is VisualElement { IsEnabled: false })
                return $"{touchable[index].Text}: disabled";
            switch (verb, target)
            {
                case ("tap", Snackbar snackbar):
                    snackbar.TapAction();
                    break;
                case ("tap", ToolbarItem item):
                    ((IMenuElement)item).Clicked();
                    break;
                case ("tap", IButton button):
                    button.Pressed();
                    button.Clicked();
                    button.Released();
                    break;
                // Set as the platform view reports a touch, so a OneWay binding on it keeps working.
                case ("tap" or "toggle", Switch toggle):
                    ((ISwitch)toggle).IsOn = !toggle.IsToggled;
                    break;
                case ("tap" or "toggle", CheckBox check):
                    ((ICheckBox)check).IsChecked = !check.IsChecked;
                    break;
                case ("tap", (ListView list, int row, Cell cell)):
                    list.NotifyRowTapped(row, cell);
                    break;
                case ("tap", (SelectableItemsView items, object item)):
                    if (items.SelectionMode == SelectionMode.Single)
                        items.SelectedItem = item;
                    else if (items.SelectionMode == SelectionMode.Multiple)
                        items.SelectedItems = items.SelectedItems.Contains(item) ? items.SelectedItems.Where(i => i != item).ToList() : items.SelectedItems.Append(item).ToList();
                    break;
                case ("tap", View view) when Tappable(view):
                    // A copy: a tap handler may clear the page's recognizers.
                    foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                        typeof(TapGestureRecognizer).GetMethod("SendTapped", Any).Invoke(tap, new object[] { view, null });
                    break;
                case ("tap", InputView or Picker or DatePicker):
                    ((VisualElement)target).Focus();
                    break;
                case ("type", InputView input):
                    input.Focus();
                    // Sets the whole text in one step, so TextChanged fires once, where typing on
                    // the phone changes the text a character at a time.
                    input.Text = value;
                    input.Unfocus();
                    break;
                case ("pick", Picker picker):
                    var choice = picker.Items.IndexOf(picker.Items.FirstOrDefault(i => i.Equals(value, StringComparison.OrdinalIgnoreCase))
                        ?? picker.Items.FirstOrDefault(i => i.Contains(value, StringComparison.OrdinalIgnoreCase)));
                    if (choice < 0)
                        return $"no {Quote(value)} in {touchable[index].Text}";
                    picker.Focus();
                    // Sets the index directly, where the phone asks the user to choose in a
                    // dialog.
                    picker.SelectedIndex = choice;
                    picker.Unfocus();
                    break;
                case ("pick", DatePicker datePicker):
                    datePicker.Focus();
                    // Parses the date with the invariant culture and sets it directly, where the
                    // phone offers a calendar dialog.
                    datePicker.Date = DateTime.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
                    datePicker.Unfocus();
                    break;
                default:
                    return $"cannot {verb} {touchable[index].Text}";
            }
            return null;
        }
    }
}
