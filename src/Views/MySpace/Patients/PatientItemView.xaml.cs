/*
 * Code-behind for a patient item view; only loads its XAML.
 */
using DralaNor.ViewModels.MySpace;

namespace DralaNor.Views.MySpace.Patients;

public partial class PatientItemView : ContentView
{
	public PatientItemView()
	{
		InitializeComponent();			
	}
}
