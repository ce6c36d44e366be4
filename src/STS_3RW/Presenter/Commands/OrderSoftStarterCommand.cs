using System;
using System.Globalization;
using STS_3RW.Model.Application;
using STS_3RW.Presenter.Interface;

namespace STS_3RW.Presenter.Commands
{
    /// <summary>
    /// Carries the final article number (MLFB) of the starter to order.
    /// </summary>
    public class OrderSoftStarterCommandData
    {
        public OrderSoftStarterCommandData(string mlfb)
        {
            Mlfb = mlfb;
        }

        public string Mlfb { get; }
    }

    /// <summary>
    /// Hands the host's order service the shop address for the article number, in the UI
    /// language. Without an article number or without a service nothing is ordered.
    /// </summary>
    public class OrderSoftStarterCommand : ICommand<OrderSoftStarterCommandData>
    {
        private readonly IApplicationSettings settings;
        private readonly IOrderSoftStarterService orderService;

        public OrderSoftStarterCommand(IApplicationSettings settings, IOrderSoftStarterService orderService)
        {
            this.settings = settings;
            this.orderService = orderService;
        }

        public void Execute(OrderSoftStarterCommandData data)
        {
            if (orderService == null || data == null || string.IsNullOrWhiteSpace(data.Mlfb))
            {
                return;
            }

            orderService.Order(BuildOrderAddress(data.Mlfb));
        }

        /// <summary>
        /// Fills the settings' OrderUrl ({0} = article number, {1} = language); both are escaped
        /// because an article number may hold characters a URL does not allow.
        /// </summary>
        public string BuildOrderAddress(string mlfb)
        {
            var language = settings.ActiveUILanguage.Key ?? string.Empty;
            return string.Format(CultureInfo.InvariantCulture, settings.OrderUrl,
                Uri.EscapeDataString(mlfb.Trim()), Uri.EscapeDataString(language));
        }
    }
}
