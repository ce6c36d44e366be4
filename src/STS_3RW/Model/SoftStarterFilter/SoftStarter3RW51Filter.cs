using System.Collections.Generic;
using System.Linq;
using STS_3RW.Helpers;
using STS_3RW.Model.Application;

namespace STS_3RW.Model.SoftStarterFilter
{
    /// <summary>
    /// The 3RW51 family is offered on every platform except OX1, the first host, which has no
    /// pages for that family; on OX1 the 3RW51 starters are dropped. Other families pass.
    /// </summary>
    public class SoftStarter3RW51Filter : ISoftStarterFilter
    {
        public const string Family3RW51 = "3RW51";

        private readonly IApplicationSettings settings;

        public SoftStarter3RW51Filter(IApplicationSettings settings)
        {
            ArgumentHelper.IsArgumentNull(settings);
            this.settings = settings;
        }

        /// <summary>
        /// True when the platform of the settings offers the 3RW51 family.
        /// </summary>
        public bool Is3RW51Allowed
        {
            get { return this.settings.ApplicationPlatform != StsApplicationPlatform.OX1; }
        }

        public IEnumerable<FilteredSoftStarter> Filter(IEnumerable<FilteredSoftStarter> starters, FilterContext context)
        {
            if (this.Is3RW51Allowed)
            {
                return starters;
            }

            return starters.Where(s => StarterVariants.BaseFamily(s.Starter) != Family3RW51);
        }
    }
}
