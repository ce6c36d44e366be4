using System;
using System.Globalization;
using STS_3RW.Model.Application;
using STS_3RW.Presenter.Interface;

namespace STS_3RW.Presenter.Commands
{
    public class OrderSoftStarterCommandData
    {
        public OrderSoftStarterCommandData(string mlfb)
        {
            Mlfb = mlfb;
        }

        /// <summary>The final article number of the starter to order.</summary>
        public string Mlfb { get; }
    }

    /// <summary>
    /// Hands the host's order service (if it gave one) the shop address for the article number in
    /// the UI language.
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
            // An article number may hold characters a URL does not allow.
            orderService?.Order(string.Format(CultureInfo.InvariantCulture, settings.OrderUrl,
                Uri.EscapeDataString(data.Mlfb), Uri.EscapeDataString(settings.ActiveUILanguage.Key)));
        }
    }
}
