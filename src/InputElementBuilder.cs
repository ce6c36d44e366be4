using System;
using System.Collections.Generic;
using STS_3RW.Helpers;
using Ralranor.Engine.VirtualUI;

namespace Ralranor.Engine
{
    /// <summary>
    /// A builder class for creating of new <see cref="InputElement{TValue}"/> instances.
    /// </summary>
    public class InputElementBuilder
    {

        private string id;
        private string displayText;
        /// <summary>
        /// These defaults match those set in Reset, so a first build and a later build behave
        /// alike.
        /// </summary>
        private string value = "";
        private string unit = "";
        private string tooltip;
        private Action updateAction = () => { };
        private bool isVisible = true;
        private bool isEnabled = true;
        private bool isReadonly = false;
        private bool showLabel = true;
        //Tab list of Text input elements
        private List<TextInputElement> tabs;
        private bool isDecimalDigitsDynamic;


        private List<KeyValuePair<string, string>> items;

        //Plot related variables
        private List<Legend> legends = new List<Legend>();
        private string xLabel;
        private string yLabel;
        private int seriesCount;
        private bool registerUpdateAsync;

        /// <summary>
        /// Creates the new builder to create a new <see cref="InputElement{TValue}"/> instance.
        /// </summary>
        /// <param name="newId">The new id.</param>
        /// <param name="newDisplayText">The new display text (optional).</param>
        /// <returns></returns>
        public InputElementBuilder New(string newId, string newDisplayText = "")
        {
            // The id and display text are set before Reset, and Reset leaves them unchanged, so
            // every other option goes back to its default for each new element.
            id = newId;
            displayText = newDisplayText;

            Reset();
            return this;
        }

        /// <summary>
        /// Same as <see cref="New(string, string)"/>; <typeparamref name="T"/> only names the
        /// element type the builder is converted to afterwards.
        /// </summary>
        public InputElementBuilder New<T>(string newId, string newDisplayText = "") where T : InputElementBase
        {
            return New(newId, newDisplayText);
        }

        private void Reset()
        {
            tooltip = null;
            value = "";
            unit = "";
            updateAction = () => { };
            items = null;
            isVisible = true;
            isEnabled = true;
            isReadonly = false;
            showLabel = true;
            registerUpdateAsync = false;
            isDecimalDigitsDynamic = false;
            tabs = null;
            // A fresh list is made instead of clearing the old one, because the old list may
            // already belong to a ChartElement that was built earlier.
            legends = new List<Legend>();

            xLabel = null;
            yLabel = null;
            seriesCount = 0;
        }

        /// <summary>
        /// Defines the value of the input element.
        /// </summary>
        /// <param name="val">The value to set.</param>
        /// <returns>The same builder</returns>
        public InputElementBuilder WithValue(string val)
        {
            value = val;
            return this;
        }

        /// <summary>
        /// Defines a unit for the value of the input element, e.g. "mm", "N" etc. If the input element does not represent a
        /// physical entity, this method should not be called.
        /// </summary>
        /// <param name="u">The unit to set.</param>
        /// <returns>The same builder</returns>
        public InputElementBuilder WithUnit(string u)
        {
            unit = u;
            return this;
        }

        /// <summary>
        /// Defines a tooltip for the <see cref="InputElement{TValue}"/>.
        /// </summary>
        /// <param name="tooltipText">The tooltip to add.</param>
        /// <returns>The same builder</returns>
        public InputElementBuilder WithTooltip(string tooltipText)
        {
            tooltip = tooltipText;
            return this;
        }

        /// <summary>
        /// Defines an action for the <see cref="InputElement{TValue}"/> that will be invoked once its
        /// value changes.
        /// </summary>
        /// <param name="action">The action to set.</param>
        /// <returns>The same builder</returns>
        public InputElementBuilder WithUpdateAction(Action action)
        {
            updateAction = action;
            return this;
        }

        /// <summary>
        /// Defines the update action for the <see cref="InputElement{TValue}"/> to be registered asynchronously.
        /// </summary>
        /// <param name="action">The action to set.</param>
        /// <returns>The same builder</returns>
        public InputElementBuilder WithAsyncUpdateAction(Action action)
        {
            //Add async flag to the element
            updateAction = action;
            // The builder only records this flag, and the element gets it as RegisterUpdateAsync.
            // What the flag changes happens elsewhere.
            registerUpdateAsync = true; //Kind of configuration flag
            return this;
        }

        /// <summary>
        /// Defines that the decimal digits of a <see cref="NumericInputElement"/> are dynamic.
        /// </summary>
        /// <returns>The same builder</returns>
        public InputElementBuilder WithDynamicDecimalDigits()
        {
            isDecimalDigitsDynamic = true;

            return this;
        }


        /// <summary>
        /// Defines the items for a list of the <see cref="InputElement{TValue}"/>. Only used for
        /// the build using method <see cref="BuildAsList"/>.
        /// </summary>
        /// <param name="list">The list of items.</param>
        /// <returns>The same builder</returns>
        public InputElementBuilder WithItems(List<KeyValuePair<string, string>> list)
        {
            items = list;
            return this;
        }

        /// <summary>
        /// Defines the Tabs List for a list of the <see cref="InputElement{TValue}"/>. Only used for
        /// the build using method <see cref="BuildAsTabs"/>.
        /// </summary>
        /// <param name="tabList">The list of items.</param>
        /// <returns>The same builder</returns>
        public InputElementBuilder WithTabs(List<TextInputElement> tabList)
        {
            tabs = tabList;
            return this;
        }

        /// <summary>
        /// Defines the series count for a plot of the <see cref="InputElement{TValue}"/>. Only used for
        /// the build using method <see cref="BuildAsChart"/>.
        /// </summary>
        /// <param name="series">The number of series.</param>
        /// <returns>The same builder</returns>
        public InputElementBuilder WithSeriesCount(int series)
        {
            seriesCount = series;
            return this;
        }

        /// <summary>
        /// Defines the x-axis label for a plot of the <see cref="InputElement{TValue}"/>. Only used for
        /// the build using method <see cref="BuildAsChart"/>.
        /// </summary>
        /// <param name="xLab">The x-axis label.</param>
        /// <returns>The same builder</returns>
        public InputElementBuilder WithXLabel(string xLab)
        {
            xLabel = xLab;
            return this;
        }

        /// <summary>
        /// Defines the y-axis label for a plot of the <see cref="InputElement{TValue}"/>. Only used for
        /// the build using method <see cref="BuildAsChart"/>.
        /// </summary>
        /// <param name="yLab">The y-axis label.</param>
        /// <returns>The same builder</returns>
        public InputElementBuilder WithYLabel(string yLab)
        {
            yLabel = yLab;
            return this;
        }

        /// <summary>
        /// Defines the legends for a plot of the <see cref="InputElement{TValue}"/>. Only used for
        /// the build using method <see cref="BuildAsChart"/>.
        /// </summary>
        /// <param name="legendsList">The list of legends.</param>
        /// <returns>The same builder</returns>
        public InputElementBuilder WithLegends(List<Legend> legendsList)
        {
            legends = legendsList;
            return this;
        }

        /// <summary>
        /// Defines that the <see cref="InputElement{TValue}"/> should be disabled.
        /// </summary>
        /// <returns>The same builder</returns>
        public InputElementBuilder Disabled()
        {
            isEnabled = false;
            return this;
        }

        /// <summary>
        /// Defines that the <see cref="InputElement{TValue}"/> should be readonly.
        /// </summary>
        /// <returns>The same builder</returns>
        public InputElementBuilder Readonly()
        {
            isReadonly = true;
            return this;
        }

        /// <summary>
        /// Defines that the <see cref="InputElement{TValue}"/> should be invisible.
        /// </summary>
        /// <returns>The same builder</returns>
        public InputElementBuilder Invisible()
        {
            isVisible = false;
            return this;
        }

        /// <summary>
        /// Defines that the label of the <see cref="InputElement{TValue}"/> should be hidden.
        /// </summary>
        /// <returns>The same builder</returns>
        public InputElementBuilder HiddenLabel()
        {
            showLabel = false;
            return this;
        }

        /// <summary>
        /// Converts the builder to a <see cref="TextInputElement"/>.
        /// </summary>
        /// <param name="builder">The builder.</param>
        public static implicit operator TextInputElement(InputElementBuilder builder)
        {
            ArgumentHelper.IsArgumentNull(builder);
            return builder.BuildAsText();
        }

        /// <summary>
        /// Converts the builder to a <see cref="NumericInputElement"/>.
        /// </summary>
        /// <param name="builder">The builder.</param>
        public static implicit operator NumericInputElement(InputElementBuilder builder)
        {
            ArgumentHelper.IsArgumentNull(builder);
            return builder.BuildAsNumeric();
        }

        /// <summary>
        /// Converts the builder to a <see cref="ListInputElement"/>.
        /// </summary>
        /// <param name="builder">The builder.</param>
        public static implicit operator ListInputElement(InputElementBuilder builder)
        {
            ArgumentHelper.IsArgumentNull(builder);
            return builder.BuildAsList();
        }

        /// <summary>
        /// Converts the builder to a <see cref="BooleanInputElement"/>.
        /// </summary>
        /// <param name="builder">The builder.</param>
        public static implicit operator BooleanInputElement(InputElementBuilder builder)
        {
            ArgumentHelper.IsArgumentNull(builder);
            return builder.BuildAsBoolean();
        }

        /// <summary>
        /// Converts the builder to a <see cref="ChartElement"/>.
        /// </summary>
        /// <param name="builder">The builder.</param>
        public static implicit operator ChartElement(InputElementBuilder builder)
        {
            ArgumentHelper.IsArgumentNull(builder);
            return builder.BuildAsChart();
        }

        /// <summary>
        /// Converts the builder to a <see cref="TabsElement"/>.
        /// </summary>
        /// <param name="builder">The builder.</param>
        public static implicit operator TabsElement(InputElementBuilder builder)
        {
            ArgumentHelper.IsArgumentNull(builder);
            return builder.BuildAsTabs();
        }

        /// <summary>
        /// Builds the <see cref="InputElement{TValue}"/> as <see cref="TextInputElement"/>.
        /// </summary>
        /// <returns>a <see cref="TextInputElement"/></returns>
        private TextInputElement BuildAsText()
        {
            // Value and Unit are set through their setters, so a null passed to WithValue or
            // WithUnit throws here.
            return new TextInputElement()
            {
                Id = id,

                DisplayText = displayText,
                Value = value,
                Tooltip = tooltip,
                UpdateAction = updateAction,
                RegisterUpdateAsync = registerUpdateAsync,
                Unit = unit,
                IsVisible = isVisible,
                IsEnabled = isEnabled,
                ReadOnly = isReadonly,
            };
        }

        /// <summary>
        /// Builds the <see cref="InputElement{TValue}"/> as <see cref="NumericInputElement"/>.
        /// </summary>
        /// <returns>a <see cref="NumericInputElement"/></returns>
        private NumericInputElement BuildAsNumeric()
        {
            return new NumericInputElement() 
            {
                Id = id,

                DisplayText = displayText,
                Value = value,
                Tooltip = tooltip,
                UpdateAction = updateAction,
                RegisterUpdateAsync = registerUpdateAsync,
                Unit = unit,
                IsVisible = isVisible,
                IsEnabled = isEnabled,
                ReadOnly = isReadonly,
                IsDecimalDigitsDynamic = isDecimalDigitsDynamic,
            };
        }

        /// <summary>
        /// Builds the <see cref="InputElement{TValue}"/> as <see cref="ListInputElement"/>.
        /// </summary>
        /// <returns>a <see cref="ListInputElement"/></returns>
        private ListInputElement BuildAsList()
        {
            // Only the list element receives Items and ShowLabel. The other build methods ignore
            // those settings.
            return new ListInputElement()
            {
                Id = id,
                DisplayText = displayText,
                Value = value,
                Tooltip = tooltip,
                UpdateAction = updateAction,
                RegisterUpdateAsync = registerUpdateAsync,
                Items = items,
                Unit = unit,
                IsVisible = isVisible,
                IsEnabled = isEnabled,
                ReadOnly = isReadonly,
                ShowLabel = showLabel
            };
        }

        /// <summary>
        /// Builds the <see cref="InputElement{TValue}"/> as <see cref="BooleanInputElement"/>.
        /// </summary>
        /// <returns>a <see cref="BooleanInputElement"/></returns>
        private BooleanInputElement BuildAsBoolean()
        {
            // No value is passed in, so the element starts with its own default value.
            return new BooleanInputElement()
            {
                Id = id,

                DisplayText = displayText,
                Tooltip = tooltip,
                UpdateAction = updateAction,
                RegisterUpdateAsync = registerUpdateAsync,
                Unit = unit,
                IsVisible = isVisible,
                IsEnabled = isEnabled,
                ReadOnly = isReadonly,
            };
        }

        /// <summary>
        /// Builds the <see cref="InputElement{TValue}"/> as <see cref="ChartElement"/>.
        /// </summary>
        /// <returns>a <see cref="ChartElement"/></returns>
        private ChartElement BuildAsChart()
        {
            // The series count goes to the constructor, so it must be set before this conversion
            // runs.
            return new ChartElement(seriesCount)
            {
                Id = id,

                DisplayText = displayText,
                Tooltip = tooltip,
                UpdateAction = updateAction,
                RegisterUpdateAsync = registerUpdateAsync,
                Unit = unit,
                XLabel = xLabel,
                YLabel = yLabel,
                Legends = legends,
                IsVisible = isVisible,
                IsEnabled = isEnabled,
                ReadOnly = isReadonly,
            };
        }

        /// <summary>
        /// Builds the <see cref="InputElement{TValue}"/> as <see cref="TabsElement"/>.
        /// </summary>
        /// <returns>a <see cref="TabsElement"/></returns>
        private TabsElement BuildAsTabs()
        {
            return new TabsElement()
            {
                Id = id,
                DisplayText = displayText,
                Tooltip = tooltip,
                Tabs = tabs, // Tab list
                Value = value,
                UpdateAction = updateAction,
                RegisterUpdateAsync = registerUpdateAsync,
                Unit = unit,
                IsVisible = isVisible,
                IsEnabled = isEnabled,
                ReadOnly = isReadonly,
            };
        }
    }
}
