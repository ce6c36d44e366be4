using System;

namespace STS_3RW.Model
{
    /// <summary>
    /// The header of the report: project, customer and author data, report language and the kind
    /// of feeder components listed.
    /// </summary>
    public class ReportHeaderData
    {
        public DateTime ProjectDate { get; set; }

        public string ProjectName { get; set; }

        /// <summary>Culture name the report is written in.</summary>
        public string ActiveCulture { get; set; }

        public CoordinationType CoordinationType { get; set; }

        public SCCRType SCCRType { get; set; }

        public string CustomerName { get; set; }

        public string CustomerCompany { get; set; }

        public string CustomerDepartment { get; set; }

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

        /// <summary>
        /// A field-by-field copy.
        /// </summary>
        public ReportHeaderData Clone()
        {
            return (ReportHeaderData)MemberwiseClone();
        }
    }
}
