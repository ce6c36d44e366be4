/*
 * Holds a grade, its description, an integer percentage, and summary and tip string arrays.
 */
namespace Ralranor.Engine
{
    public class QualityValue
    {
        public string GradeDescription { get; set; }
        public string Grade { get; set; }
        public int Percentage { get; set; }
        public string[] Summary { get; set; }
        public string[] Tips { get; set; }
    }
}
