using System.Collections.Generic;
using System.ComponentModel;
using Ralranor.Engine.VirtualUI;

namespace Ralranor.Engine;

/// <summary>
/// Represents a virtual input element containing text inputs.
/// </summary>
public class TabsElement : InputElement<string> {
    /// <summary>
    /// A set moves the handler from the earlier list's tabs to the new ones, so only the current
    /// tabs raise change notifications for Tabs, once each.
    /// </summary>
    private List<TextInputElement> tabs;

    /// <summary>
    /// Represents text in a tab element.
    /// </summary>
    public List<TextInputElement> Tabs {
        get => tabs;
        set {
            foreach(var tab in tabs ?? new List<TextInputElement>()) {
                tab.PropertyChanged -= TabChanged;
            }

            tabs = value;

            // Assigning null throws here when the loop starts.
            foreach(var tab in tabs) {
                tab.PropertyChanged += TabChanged;
            }
        }
    }

    private void TabChanged(object sender, PropertyChangedEventArgs args) {
        OnPropertyChanged(nameof(Tabs));
    }
}
