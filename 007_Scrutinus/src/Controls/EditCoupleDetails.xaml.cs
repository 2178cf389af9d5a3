namespace Scrutinus.Controls
{
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Data.Entity;
	using System.Windows;
	using System.Windows.Input;

	using DataModel;
	using DataModel.Models;

	/// <summary>
	/// Interaction logic for EditCoupleDetails.xaml
	/// </summary>
	public partial class EditCoupleDetails : INotifyPropertyChanged
	{
		#region Dependency Properties

		public static readonly DependencyProperty CoupleProperty = DependencyProperty.Register("Couple",
			typeof(Couple),
			typeof(EditCoupleDetails),
			new FrameworkPropertyMetadata(CallbackHandler));

		#endregion //Dependency Properties

		/// <summary>
		/// Initializes a new instance of the <see cref="EditCoupleDetails"/> class.
		/// </summary>
		public EditCoupleDetails()
		{
			// Countries are read once at construction from a separate ScrutinusContext, closed
			// again right after, before the bindings of the box read them.
			var context = new ScrutinusContext();
			this.Countries = new ObservableCollection<CountryCode>(context.CountryCodes);
			context.Dispose();

			this.InitializeComponent();
		}

		public Couple Couple
		{
			get
			{
				return (Couple)this.GetValue(CoupleProperty);
			}

			set
			{
				this.SetValue(CoupleProperty, value);
				this.RaisePropertyChanged();
				if (value != null)
				{
					// Only assignments through this setter move the focus. Bindings bypass the
					// setter.
					Keyboard.Focus(this.FirstNameManTextBox);
				}
			}
		}

		public ObservableCollection<CountryCode> Countries { get; set; }

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Bindings set the value without the setter, so this callback raises PropertyChanged for
		/// them. A setter call raises it twice.
		/// </summary>
		private static void CallbackHandler(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var editCoupleControl = d as EditCoupleDetails;
			editCoupleControl?.RaisePropertyChanged();
		}

		private void RaisePropertyChanged()
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(nameof(this.Couple)));
			}
		}
	}
}
