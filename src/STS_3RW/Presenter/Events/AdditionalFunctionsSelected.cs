using STS_3RW.Model;

namespace STS_3RW.Presenter.Events
{
    /// <summary>
    /// Published when the additional functions form is closed with OK; the selection tab
    /// re-filters the starters with the chosen functions.
    /// </summary>
    public class AdditionalFunctionsSelected
    {
        public AdditionalFunctionsSelected(AdditionalFunctions functions)
        {
            Functions = functions;
        }

        public AdditionalFunctions Functions { get; }
    }
}
