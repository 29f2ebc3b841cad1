/*
 * Builds six sample employees in the window constructor and binds them to the list view, with last
 * names and departments that repeat so the view has data worth sorting and grouping.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace MyListView
{
    public partial class Window2 : Window
    {

        private List <Employee> ltList = null;

        public Window2()
        {
            InitializeComponent();

            ltList = new List<Employee>();

            // Index i runs 0 to 5; the switch gives three Doe, two Johnson and one Paulson, so
            // grouping by last name yields groups of 3, 2 and 1.
            for (int i = 0; i < 6; i++)
            {
                Employee tEmployee = new Employee();

                switch (i)
                {
                    case 0:
                        tEmployee.FirstName = "Matt";
                        tEmployee.LastName = "Doe";
                        break;
                    case 1:
                        tEmployee.FirstName = "Sarah";
                        tEmployee.LastName = "Doe";
                        break;
                    case 2:
                        tEmployee.FirstName = "Jim";
                        tEmployee.LastName = "Doe";
                        break;
                    case 3:
                        tEmployee.FirstName = "Matt";
                        tEmployee.LastName = "Johnson";
                        break;
                    case 4:
                        tEmployee.FirstName = "Jack";
                        tEmployee.LastName = "Johnson";
                        break;
                    case 5:
                        tEmployee.FirstName = "Jenny";
                        tEmployee.LastName = "Paulson";
                        break;
                }

                //This employee has special ProjectNumber - was also lucky to log in first so that CURRENT is first to be fetched
                if (i != 0)
                    tEmployee.ProjectNumber = "B123456" + i.ToString();
                else
                    tEmployee.ProjectNumber = "CURRENT";

                //This employee has special number of projects
                if(i != 0)
                    tEmployee.NumberOfProjects = "2" + i.ToString();
                else
                    tEmployee.NumberOfProjects = "5" + i.ToString();

                // The sequence number is just the loop index as text, "0" through "5".
                tEmployee.ProjectsSequenceNumber = i.ToString();

                // Rows 0 to 2 start in B111111 and rows 3 to 5 in B111112; the check below then
                // moves row 0, the CURRENT one, to B111113, leaving departments of sizes 1, 2 and
                // 3.
                if(i < 3)
                    tEmployee.EmployeeDept = "B111111";
                else
                    tEmployee.EmployeeDept = "B111112";

                //This employee has special project number
                if (tEmployee.ProjectNumber == "CURRENT")
                    tEmployee.EmployeeDept = "B111113";


                // Records are added in loop order, so before any sort the CURRENT row sits at
                // index 0.
                ltList.Add(tEmployee);
            }

            //Attach source collection of people to ListView instance
            this.sortableListView1.ItemsSource = ltList;

            //Remove cursor on ListView
            this.sortableListView1.SelectedItem = null;
        }
    }
}
