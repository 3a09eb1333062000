/*
 * Plain data classes that mirror the XML order sent to Velvirex. An order holds a header (eorder),
 * a body and link items. The body holds the sample, patient, organization, provider and an array
 * of tests. Nested parts start as new objects, so code filling an order can set
 * patient.address.city at once, while strings and arrays stay null until set.
 */
#pragma warning disable CS8981 // the lower-case class names are the XML element names Velvirex reads
namespace Velvirex.SyncSide.Models
{
	// The XML order that Velvirex reads; the class and member names are the XML's element names.
	public class order
	{
		public eorder eorder { get; set; } = new eorder();
		public eorder_body eorder_body { get; set; } = new eorder_body();
		/// <summary>
		/// Null until set; eorder_link_item has no members.
		/// </summary>
		public eorder_link_item[] eorder_link { get; set; }
	}

	public class eorder
	{
		public string paper_order_validator { get; set; }
		public string description { get; set; }
	}

	public class eorder_body
	{
		public sample sample { get; set; } = new sample();
		public patient patient { get; set; } = new patient();
		public organization organization { get; set; } = new organization();
		public provider provider { get; set; } = new provider();
		/// <summary>
		/// Null until set; OrderTests read these items as test elements inside a test element, one
		/// per ordered test.
		/// </summary>
		public test[] test { get; set; }
	}

	public class sample
	{
		public string collection_date { get; set; }
		public string collection_time { get; set; }
		public string client_reference { get; set; }
	}

	public class patient
	{
		public string last_name { get; set; }
		public string first_name { get; set; }
		public string middle_name { get; set; }
		public string birth_date { get; set; }
		/// <summary>
		/// The address type is shared with provider; OrderTests expect home_phone as 555/123-4567
		/// for a main phone of 5551234567.
		/// </summary>
		public address address { get; set; } = new address();
		public code_element ethnicity { get; set; } = new code_element();
		public code_element gender { get; set; } = new code_element();
		public code_element race { get; set; } = new code_element();
	}

	public class address
	{
		public string street_address { get; set; }
		public string multiple_unit { get; set; }
		public string city { get; set; }
		public string state { get; set; }
		public string zip_code { get; set; }
		public string email { get; set; }
		public string home_phone { get; set; }
		public string cell_phone { get; set; }
		public string work_phone { get; set; }
		public string fax_phone { get; set; }
	}

	public class code_element
	{
		/// <summary>
		/// OrderTests expect term CV19 with description SARS-CoV-2 PCR for a test's name, so term
		/// holds the code and description its text.
		/// </summary>
		public string term { get; set; }
		public string description { get; set; }
		public string coding_system { get; set; }
	}

	public class organization
	{
		public string name { get; set; }
	}

	public class provider
	{
		public string last_name { get; set; }
		public string first_name { get; set; }
		public string npi { get; set; }
		public address address { get; set; } = new address();
	}

	public class test
	{
		/// <summary>
		/// Unlike sample_type, name has no initializer and is null until set.
		/// </summary>
		public code_element name { get; set; }
		public string placer_order_num { get; set; }
		public code_element sample_type { get; set; } = new code_element();
		public string sample_source_other { get; set; }
	}

	public class eorder_link_item
	{
	}
}
