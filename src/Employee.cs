namespace MyListView {

	/// <summary>
	/// One row of the list views; every column shows and sorts one of these strings.
	/// </summary>
	public class Employee {
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string ProjectNumber { get; set; }
		public string NumberOfProjects { get; set; }
		public string ProjectsSequenceNumber { get; set; }
		public string EmployeeDept { get; set; }
	}
}
