using System.Collections.Generic;
using Ralranor.Engine.VirtualUI;

namespace Ralranor.Engine;

/// <summary>
/// Represents a virtual input element containing text inputs.
/// </summary>
public class TabsElement : InputElement<string> {
    /// <summary>
    /// Handlers are added on every set and never removed, so tabs from an earlier list still raise
    /// change notifications for Tabs.
    /// </summary>
    private List<TextInputElement> tabs;

    /// <summary>
    /// Represents text in a tab element.
    /// </summary>
    public List<TextInputElement> Tabs {
        get => tabs;
        set {
            tabs = value;

            // Assigning null throws here when the loop starts.
            foreach(var tab in tabs) {
                tab.PropertyChanged += (sender, args) => {
                    OnPropertyChanged(nameof(Tabs));
                };
            }
        }
    }
}
