/*
 * Shows one collection of people through three views at once: a read-only grid, a data filter
 * docked on the left and a filter editor above the grid, all given the same collection instance.
 * The Apply button runs the editor's filter asynchronously. The theme toggle first copies the
 * built-in themes back into both controls' styles and only then lays blue colours over them, so
 * every press starts from the same base.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using C1.DataCollection;
using C1.Win.DataFilter;
using C1.Win.DataFilter.Styles;

namespace Example
{
    partial class MainForm
    {
        // Part 008: a grid of people (name, age, city, birth date, active) over a data collection;
        // a data filter on the left (a section per property, filtering as it changes) and a filter
        // editor above the grid (its Apply button filters by the editor's conditions; its Blue theme
        // button sets theme values of both controls, and unpressed takes their built-in theme back).
        static Control Part008()
        {
            // This single instance is the data source of all three controls below, so each of them
            // works on the same items.
            var people = new C1FilterDataCollection<Person>(new[]
            {
                new Person("Anna Berg", 34, "Oslo", new DateTime(1990, 3, 12), true),
                new Person("Carl Dahl", 52, "Bergen", new DateTime(1972, 7, 1), false),
                new Person("Eva Frost", 27, "Lund", new DateTime(1997, 11, 23), true),
                new Person("Gustav Holm", 45, "Aarhus", new DateTime(1979, 1, 30), true),
                new Person("Ida Jensen", 19, "Odense", new DateTime(2005, 5, 5), false),
                new Person("Jon Karlsen", 61, "Oslo", new DateTime(1963, 9, 17), true),
                new Person("Kari Lund", 38, "Malmo", new DateTime(1986, 2, 8), true),
                new Person("Lars Moe", 29, "Bergen", new DateTime(1995, 12, 2), false),
                new Person("Maja Nilsen", 41, "Turku", new DateTime(1983, 6, 19), true),
                new Person("Nils Ek", 23, "Lund", new DateTime(2001, 8, 27), true),
                new Person("Olga Pihl", 57, "Espoo", new DateTime(1967, 4, 14), false),
                new Person("Per Ruud", 33, "Oslo", new DateTime(1991, 10, 9), true),
            });

            // ReadOnly keeps cell edits from changing the people, and turning off
            // AllowUserToAddRows drops the blank new-row line at the bottom.
            var grid = new DataGridView { Dock = DockStyle.Fill, DataSource = people, ReadOnly = true, AllowUserToAddRows = false };
            var dataFilter = new C1DataFilter { Dock = DockStyle.Left, Width = 260, DataSource = people };
            var filterEditor = new C1FilterEditor { Dock = DockStyle.Fill, DataSource = people };
            var apply = new Button { Text = "Apply", Dock = DockStyle.Right, Width = 80 };
            // The filter is awaited inside the handler, so the click returns to the message loop
            // while the editor's conditions are applied.
            apply.Click += async (s, e) => await filterEditor.ApplyFilterAsync();
            var blue = new CheckBox { Text = "Blue theme", Appearance = Appearance.Button, Dock = DockStyle.Right, Width = 90 };
            blue.CheckedChanged += (s, e) =>
            {
                DataFilterTheme f = dataFilter.Styles;
                FilterEditorTheme t = filterEditor.Styles;
                // Copying the default themes back in before anything else clears colours from an
                // earlier press; when the button is unchecked, only these built-in values remain.
                f.Copy(f.ThemeProvider.DefaultTheme);
                t.Copy(t.ThemeProvider.DefaultTheme);
                if (!blue.Checked)
                    return;
                // The chained assignments give four parts of the data filter the same back colour
                // in one statement.
                f.Common.BackColor = f.Filter.BackColor = f.CheckBox.BackColor = f.Header.BackColor = Color.AliceBlue;
                f.FilterCaption.BackColor = Color.SteelBlue;
                f.FilterCaption.ForeColor = Color.White;
                f.Filter.ForeColor = f.CheckBox.ForeColor = f.Editor.ForeColor = Color.Navy;
                t.Common.BackColor = Color.AliceBlue;
                t.CombinationNode.BackColor = Color.LightSteelBlue;
                t.Editor.ForeColor = Color.Navy;
            };
            var top = new Panel { Dock = DockStyle.Top, Height = 170 };
            top.Controls.Add(filterEditor);
            // The blue toggle is added last, so docking places it at the far right first, then
            // Apply to its left, and the editor fills the remaining width.
            top.Controls.Add(apply);
            top.Controls.Add(blue);

            var page = new Panel();
            page.Controls.Add(grid);
            // Docking runs from the last-added control back: the data filter takes 260 pixels on
            // the left, the splitter sits against it, the top panel spans the rest of the width,
            // and the grid fills the remainder.
            page.Controls.Add(top);
            page.Controls.Add(new Splitter { Dock = DockStyle.Left });
            page.Controls.Add(dataFilter);
            return page;
        }

        /// <summary>
        /// The grid and both filter controls read these public read-write properties, and the
        /// grid's generated columns take their names from them.
        /// </summary>
        public class Person
        {
            public Person(string name, int age, string city, DateTime birthDate, bool active)
            {
                Name = name;
                Age = age;
                City = city;
                BirthDate = birthDate;
                Active = active;
            }

            public string Name { get; set; }
            public int Age { get; set; }
            public string City { get; set; }
            public DateTime BirthDate { get; set; }
            public bool Active { get; set; }
        }
    }
}
