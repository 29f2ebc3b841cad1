/*
 * Window code-behind that builds six sample Employee records and binds them to sortableListView1.
 * The names are fixed per index, and project numbers, counts and departments are derived from that
 * index.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace MyListView
{
    /// <summary>
    /// Interaction logic for Window4.xaml
    /// </summary>
    public partial class Window4 : Window
    {
        /// <summary>
        /// This list is the ItemsSource of sortableListView1, so the list view's sorting and
        /// grouping act on its default view.
        /// </summary>
        private List<Employee> ltList;

        public Window4()
        {
            InitializeComponent();
            // Insert code required on object creation below this point.

            ltList = new List<Employee>();

            // Each index i gets a fixed name pair from the switch, and every other field is
            // derived from i.
            for (int i = 0; i < 6; i++)
            {
                Employee emp1 = new Employee();
                switch (i)
                {
                    case 0:
                        emp1.FirstName = "Matt";
                        emp1.LastName = "Doe";
                        break;

                    case 1:
                        emp1.FirstName = "Sarah";
                        emp1.LastName = "Doe";
                        break;

                    case 2:
                        emp1.FirstName = "Jim";
                        emp1.LastName = "Doe";
                        break;

                    case 3:
                        emp1.FirstName = "Matt";
                        emp1.LastName = "Johnson";
                        break;

                    case 4:
                        emp1.FirstName = "Jack";
                        emp1.LastName = "Johnson";
                        break;

                    case 5:
                        emp1.FirstName = "Jenny";
                        emp1.LastName = "Paulson";
                        break;
                }

                // Row 0 is the special case, with ProjectNumber "CURRENT" and NumberOfProjects
                // "50". Other rows concatenate strings, so i = 3 gives "B1234563" and "23".
                if (i == 0)
                    emp1.ProjectNumber = "CURRENT";
                else
                    emp1.ProjectNumber = "B123456" + i.ToString();


                if (i == 0)
                    emp1.NumberOfProjects = "5" + i.ToString();
                else
                    emp1.NumberOfProjects = "2" + i.ToString();

                emp1.ProjectsSequenceNumber = i.ToString();

                // Rows 0 to 2 get one department and rows 3 to 5 another. The check below then
                // overrides row 0 because its ProjectNumber is "CURRENT", leaving three distinct
                // departments.
                if (i < 3)
                    emp1.EmployeeDept = "B111111";
                else
                    emp1.EmployeeDept = "B111112";

                if (emp1.ProjectNumber == "CURRENT")
                    emp1.EmployeeDept = "B111113";

                ltList.Add(emp1);

            }

            this.sortableListView1.ItemsSource = ltList;
            // Leaves no row selected once the data is bound.
            sortableListView1.SelectedItem = null;
        }

    }
}
