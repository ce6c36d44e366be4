using STS_3RW.Model;

namespace STS_3RW.Presenter.Events
{
    /// <summary>
    /// Published when the additional functions form is closed with OK.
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
