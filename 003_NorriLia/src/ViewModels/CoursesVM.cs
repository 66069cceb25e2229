/*
 * Holds one observable course list for binding, created once and exposed without a setter.
 */
using NorriLia.Poco;
using System.Collections.ObjectModel;
using System.Windows;

namespace NorriLia.ViewModels
{
    class CoursesVM : DependencyObject
    {
        private ObservableCollection<Course> courses = new ObservableCollection<Course>();

        public ObservableCollection<Course> Courses
        {
            get { return courses; }
        }
    }
}
