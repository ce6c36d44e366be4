/*
 * Holds the report header as plain settable properties with no checks, so any string may be null
 * and the date may be default; Clone gives a shallow copy.
 */
using System;

namespace STS_3RW.Model
{
    /// <summary>
    /// The header of the report: project, customer and author data, language and feeder kind.
    /// </summary>
    public class ReportHeaderData
    {
        /// <summary>
        /// A DateTime value; copies and clones get their own date, not a shared one.
        /// </summary>
        public DateTime ProjectDate { get; set; }

        public string ProjectName { get; set; }

        public string ActiveCulture { get; set; }

        public CoordinationType CoordinationType { get; set; }

        public SCCRType SCCRType { get; set; }

        public string CustomerName { get; set; }

        public string CustomerCompany { get; set; }

        public string CustomerDepartment { get; set; }

        /// <summary>
        /// City and postcode are kept together in one string, not as separate fields.
        /// </summary>
        public string CustomerCityPostCode { get; set; }

        public string CustomerCountry { get; set; }

        public string CustomerStreet { get; set; }

        public string CustomerPhone { get; set; }

        public string CustomerEmail { get; set; }

        public string CustomerReferenceNo { get; set; }

        public string AuthorName { get; set; }

        public string AuthorCompany { get; set; }

        public string AuthorDepartment { get; set; }

        public string AuthorCityPostCode { get; set; }

        public string AuthorCountry { get; set; }

        public string AuthorStreet { get; set; }

        public string AuthorPhone { get; set; }

        public string AuthorEmail { get; set; }

        public string AuthorReferenceNo { get; set; }

        public ReportHeaderData Clone()
        {
            // MemberwiseClone copies every field value, so setting a property on the clone leaves
            // the original header unchanged.
            return (ReportHeaderData)MemberwiseClone();
        }
    }
}
