/*
 * Backs the print manager dialog: it edits saved printers and the reports assigned to each
 * competition stage, and stores every change in its own ScrutinusContext. The constructor loads
 * printers from the database, builds the stage list, lists the local print queues and finds report
 * classes by reflection, then selects the first stage, which fills both report lists. Dropping an
 * available report onto the view creates a saved definition, and the delete view model calls back
 * into the remove methods. Choosing a printer selects its queue, which writes the queue name back
 * to the printer, saves, and reloads input bins and colour support. Export and Import move all
 * printers and definitions as JSON.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using System.Xml.Linq;
using CsQuery.ExtensionMethods.Internal;
using DataModel;
using DataModel.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Scrutinus.Localization;
using Scrutinus.Reports.Attributes;
using GongSolutions.Wpf.DragDrop;

namespace Scrutinus.Dialogs.DialogViewModels
{
	public class PrintManagerViewModel : ViewModelBase, IDropTarget
	{
		#region fields

		/// <summary>
		/// One context is created per dialog and kept for its lifetime; every list below holds
		/// entities tracked by it, so SaveChanges anywhere persists edits made through bindings as
		/// well.
		/// </summary>
		private readonly ScrutinusContext context;
		/// <summary>
		/// All discovered reports across every stage; PrintReports shows the subset for the
		/// selected stage.
		/// </summary>
		private List<ReportViewModel> availableReports;
		private Tuple<string, PrintCollectionType> selectedPrintCollection;
		private Printer selectedPrinter;
		private bool selectedPrinterCanPrintColor;
		private PrinterViewModel selectedPrintQueue;
		private PrintReportDefinition selectedPrintReportDefinition;

		#endregion

		#region construction and initialization

		public PrintManagerViewModel()
		{
			context = new ScrutinusContext();
			PrintQueues = new ObservableCollection<PrinterViewModel>();
			InputBins = new ObservableCollection<string>();
			Printers = new ObservableCollection<Printer>(context.Printers);
			PrintDefinitions = new ObservableCollection<PrintReportDefinition>();
			PrintCollections = new List<Tuple<string, PrintCollectionType>>();
			PrintReports = new ObservableCollection<ReportViewModel>();

			SetupPrintCollections();
			// Returns at once here because no stage is selected yet, which also keeps it from
			// reading availableReports before FillAvailableReportList has run.
			SetupPrintReports();

			NewPrinterCommand = new RelayCommand(NewPrinter);
			CloseCommand = new RelayCommand(Close);
			ExportCommand = new RelayCommand(Export);
			ImportCommand = new RelayCommand(Import);

			DeleteViewModel = new PrintManagerDeleteViewModel(this);
			// Queues and reports must exist before the first stage is selected below, since that
			// setter filters availableReports and later printer selection looks queues up by name.
			SetupQueues();
			FillAvailableReportList();
			SelectedPrintCollection = PrintCollections.First();
		}

		#endregion

		#region propereties

		public PrintManagerDeleteViewModel DeleteViewModel { get; set; }

		public ObservableCollection<PrinterViewModel> PrintQueues { get; set; }

		public ObservableCollection<string> InputBins { get; set; }

		public ObservableCollection<Printer> Printers { get; set; }

		public ObservableCollection<PrintReportDefinition> PrintDefinitions { get; set; }

		public List<Tuple<string, PrintCollectionType>> PrintCollections { get; set; }

		public ObservableCollection<ReportViewModel> PrintReports { get; set; }

		public ICommand NewPrinterCommand { get; private set; }

		public ICommand CloseCommand { get; set; }

		public ICommand ExportCommand { get; set; }

		public ICommand ImportCommand { get; set; }

		public PrinterViewModel SelectedPrintQueue
		{
			get
			{
				return selectedPrintQueue;
			}
			set
			{
				selectedPrintQueue = value;

				if (selectedPrinter != null && value != null)
				{
					// The placeholder entry has no PrintQueue, so choosing it stores the name
					// "Standard"; a null value leaves the printer's queue name unchanged.
					selectedPrinter.PrintQueueName = value.PrintQueue?.Name ?? "Standard";
				}

				SetupCapabilities();
				RaisePropertyChanged(() => SelectedPrintQueue);
				// Saves on every assignment, including the one made when a printer is selected, so
				// the queue choice is persisted without pressing Close.
				context.SaveChanges();
			}
		}

		public Action ClosingAction { get; set; }

		public bool SelectedPrinterCanPrintColor
		{
			get
			{
				return selectedPrinterCanPrintColor;
			}
			set
			{
				selectedPrinterCanPrintColor = value;
				RaisePropertyChanged(() => SelectedPrinterCanPrintColor);
			}
		}

		public Tuple<string, PrintCollectionType> SelectedPrintCollection
		{
			get
			{
				return selectedPrintCollection;
			}
			set
			{
				selectedPrintCollection = value;
				SetupPrintDefinitions();
				SetupPrintReports();
				RaisePropertyChanged(() => SelectedPrintCollection);
			}
		}

		public Printer SelectedPrinter
		{
			get
			{
				return selectedPrinter;
			}
			set
			{
				selectedPrinter = value;
				if (selectedPrinter != null)
				{
					// Matches by stored queue name; if no queue has that name the result is null,
					// and SetupCapabilities then leaves bins and colour support as they were.
					SelectedPrintQueue = PrintQueues.FirstOrDefault(q => q.Name == selectedPrinter.PrintQueueName);
				}

				RaisePropertyChanged(() => SelectedPrinter);
			}
		}

		public PrintReportDefinition SelectedPrintReportDefinition
		{
			get
			{
				return selectedPrintReportDefinition;
			}
			set
			{
				selectedPrintReportDefinition = value;
				RaisePropertyChanged(() => SelectedPrintReportDefinition);
			}
		}
		#endregion

		#region interface implementations

		/// <inheritdoc />
		public void DragOver(IDropInfo dropInfo)
		{
			// Only report or printer payloads get the highlight and copy effect; anything else
			// keeps the default effect set by the drag-drop library.
			if (dropInfo.Data is ReportViewModel || dropInfo.Data is Printer)
			{
				dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
				dropInfo.Effects = DragDropEffects.Copy;
			}
		}

		/// <inheritdoc />
		public void Drop(IDropInfo dropInfo)
		{
			if (dropInfo.Data is ReportViewModel)
			{
				ReportViewModel reportData = (ReportViewModel)dropInfo.Data;
				// A new definition starts with one copy and the first printer in the list, or no
				// printer when none exist.
				PrintReportDefinition toAdd = new PrintReportDefinition
				{
					ReportName = reportData.ReportName,
					Copies = 1,
					PrintCollectionType = reportData.PrintCollectionType,
					PrintReportType = reportData.ReportClassName,
					Printer = Printers.FirstOrDefault()
				};

				// It is added to the visible list regardless of the selected stage and saved at
				// once.
				PrintDefinitions.Add(toAdd);
				context.PrintReportDefinitions.Add(toAdd);
				context.SaveChanges();
			}
		}
		#endregion

		#region logic

		internal void RemovePrintReportDefintion(PrintReportDefinition toRemove)
		{
			// The entity is removed from the database first and only then from the bound list.
			context.PrintReportDefinitions.Remove(toRemove);
			context.SaveChanges();
			PrintDefinitions.Remove(toRemove);
		}

		internal void RemovePrinter(Printer toRemove)
		{
			// A printer still referenced by any saved definition, in any stage, is kept; the
			// message call is not awaited, so the method returns while the message shows.
			if (context.PrintReportDefinitions.Any(d => d.Printer.Id == toRemove.Id))
			{
				MainWindow.MainWindowHandle.ShowMessageAsync("The printer cannot be deleted because it is used");
				return;
			}

			context.Printers.Remove(toRemove);
			context.SaveChanges();
			Printers.Remove(toRemove);
		}

		private void SetupPrintDefinitions()
		{
			// Reads definitions from the database for the selected stage, so unsaved definitions
			// added elsewhere in the context don't appear.
			IQueryable<PrintReportDefinition> reports = context.PrintReportDefinitions.Where(p => p.PrintCollectionType == selectedPrintCollection.Item2);
			PrintDefinitions.Clear();
			PrintDefinitions.AddRange(reports);
		}

		private void SetupPrintCollections()
		{
			// The order here decides the default: the constructor selects the first entry, before
			// the first round.
			PrintCollections.Add(new Tuple<string, PrintCollectionType>(LocalizationService.Resolve(() => Text.BeforFirstRound), PrintCollectionType.BeforeFirstRound));
			PrintCollections.Add(new Tuple<string, PrintCollectionType>(LocalizationService.Resolve(() => Text.BeforeQualificationRound), PrintCollectionType.BeforeQualificationRound));
			PrintCollections.Add(new Tuple<string, PrintCollectionType>(LocalizationService.Resolve(() => Text.BeforeFinal), PrintCollectionType.BeforeFinalRound));
			PrintCollections.Add(new Tuple<string, PrintCollectionType>(LocalizationService.Resolve(() => Text.AfterQualificationRound), PrintCollectionType.AfterQualificationRound));
			PrintCollections.Add(new Tuple<string, PrintCollectionType>(LocalizationService.Resolve(() => Text.AfterFinal), PrintCollectionType.AfterFinalRound));
		}

		private void FillAvailableReportList()
		{
			availableReports = new List<ReportViewModel>();
			Type printerBaseType = typeof(Reports.BasicPrinting.AbstractPrinter);
			// Every loaded assembly is scanned for concrete subclasses of AbstractPrinter;
			// GetTypesSafely keeps assemblies with unloadable types from aborting the scan.
			IEnumerable<Type> classes = AppDomain.CurrentDomain.GetAssemblies().SelectMany(GetTypesSafely).Where(p => printerBaseType.IsAssignableFrom(p) && !p.IsAbstract);
			foreach (Type printerType in classes)
			{
				// A class gets one entry per stage attribute it declares itself, since inherited
				// attributes are not read. For example, a class named ResultPrinter carrying the
				// after-qualification and after-final attributes yields two entries, both named by
				// resolving "Scrutinus:Text:Result". Replace removes every "Printer" in the name,
				// not only a suffix.
				if (printerType.GetCustomAttributes(typeof(CanPrintBeforeFirstRoundAttribute), false).Any())
				{
					availableReports.Add(new ReportViewModel { PrintCollectionType = PrintCollectionType.BeforeFirstRound, ReportClassName = printerType.FullName, ReportName = LocalizationService.Resolve($"Scrutinus:Text:{printerType.Name.Replace("Printer", "")}") });
				}
				if (printerType.GetCustomAttributes(typeof(CanPrintBeforeQualificationRoundAttribute), false).Any())
				{
					availableReports.Add(new ReportViewModel { PrintCollectionType = PrintCollectionType.BeforeQualificationRound, ReportClassName = printerType.FullName, ReportName = LocalizationService.Resolve($"Scrutinus:Text:{printerType.Name.Replace("Printer", "")}") });
				}
				if (printerType.GetCustomAttributes(typeof(CanPrintAfterQualificationRoundAttribute), false).Any())
				{
					availableReports.Add(new ReportViewModel { PrintCollectionType = PrintCollectionType.AfterQualificationRound, ReportClassName = printerType.FullName, ReportName = LocalizationService.Resolve($"Scrutinus:Text:{printerType.Name.Replace("Printer", "")}") });
				}
				if (printerType.GetCustomAttributes(typeof(CanPrintBeforeFinalRoundAttribute), false).Any())
				{
					availableReports.Add(new ReportViewModel { PrintCollectionType = PrintCollectionType.BeforeFinalRound, ReportClassName = printerType.FullName, ReportName = LocalizationService.Resolve($"Scrutinus:Text:{printerType.Name.Replace("Printer", "")}") });
				}
				if (printerType.GetCustomAttributes(typeof(CanPrintAfterFinalRoundAttribute), false).Any())
				{
					availableReports.Add(new ReportViewModel { PrintCollectionType = PrintCollectionType.AfterFinalRound, ReportClassName = printerType.FullName, ReportName = LocalizationService.Resolve($"Scrutinus:Text:{printerType.Name.Replace("Printer", "")}") });
				}
			}
		}

		static IEnumerable<Type> GetTypesSafely(System.Reflection.Assembly assembly)
		{
			try
			{
				return assembly.GetTypes();
			}
			catch (System.Reflection.ReflectionTypeLoadException e)
			{
				// On a partial load failure the types that did load are still returned, with the
				// null slots dropped.
				return e.Types.Where(x => x != null);
			}
		}

		private void SetupCapabilities()
		{
			// The "Standard" placeholder has no queue, so nothing is refreshed for it.
			if (selectedPrintQueue == null || selectedPrintQueue.PrintQueue == null)
			{
				return;
			}

			XmlDocument doc = new XmlDocument();
			// The capabilities XML is loaded only to be dumped to a file when that directory
			// exists.
			doc.Load(selectedPrintQueue.PrintQueue.GetPrintCapabilitiesAsXml());
			if (Directory.Exists(@"d:\temp\"))
			{
				File.WriteAllText(@"d:\temp\printer.xml", doc.OuterXml);
			}

			// A fresh capabilities stream is requested because the one above has already been read
			// by XmlDocument.
			SetupBinsFromXml(selectedPrintQueue.PrintQueue.GetPrintCapabilitiesAsXml());

			// Colour support is true when any colour mode the queue reports is Color.
			if (selectedPrintQueue.PrintQueue.GetPrintCapabilities().OutputColorCapability.Any(p => p == OutputColor.Color))
			{
				SelectedPrinterCanPrintColor = true;
			}
			else
			{
				SelectedPrinterCanPrintColor = false;
			}
		}

		private void SetupBinsFromXml(Stream xmlStream)
		{
			XElement document = XElement.Load(xmlStream);

			// Features are matched by local name and the literal name attribute "psk:JobInputBin",
			// so namespace prefixes on element names are ignored; only their direct Option
			// children are used.
			IEnumerable<XElement> options = document.Elements()
				 .Where(n => n.Name.LocalName == "Feature" && n.HasAttributes && n.Attribute("name").Value == "psk:JobInputBin").Elements()
				 .Where(e => e.Name.LocalName == "Option");

			InputBins.Clear();

			// "Standard" is always the first bin, even when the printer reports none.
			InputBins.Add("Standard");

			foreach (XElement option in options)
			{
				InputBins.Add(option.Value);
				foreach (XElement value in option.Descendants(XName.Get("Value", "psf")))
				{
					InputBins.Add(option.Value);
				}
			}
		}

		private void SetupQueues()
		{
			EnumeratedPrintQueueTypes[] printerFilters =
			{
				EnumeratedPrintQueueTypes.Local,
				EnumeratedPrintQueueTypes.Connections
			};

			LocalPrintServer localPrintServer = new LocalPrintServer();
			PrintQueueCollection printQueuesOnLocalServer = localPrintServer.GetPrintQueues(printerFilters);

			// The placeholder comes first, so new printers default to it and its null PrintQueue
			// marks "use the default printer" for the other methods.
			PrintQueues.Add(new PrinterViewModel { Name = "Standard", PrintQueue = null });

			foreach (PrintQueue queue in printQueuesOnLocalServer)
			{
				PrintQueues.Add(new PrinterViewModel { Name = queue.Name, PrintQueue = queue });
			}
		}

		private void NewPrinter()
		{
			Printer toAdd = new Printer
			{
				Name = LocalizationService.Resolve(() => Text.NewPrinter),
				PrintQueueName = PrintQueues.FirstOrDefault()?.Name
			};

			context.Printers.Add(toAdd);
			// Saved before it is added to the list and selected; selecting it looks up "Standard",
			// which matches the placeholder.
			context.SaveChanges();
			Printers.Add(toAdd);
			SelectedPrinter = toAdd;
		}

		private void SetupPrintReports()
		{
			if (selectedPrintCollection == null)
			{
				return;
			}

			// Shows only reports that can be printed in the selected stage; the list is rebuilt on
			// each stage change.
			PrintReports.Clear();

			PrintReports.AddRange(availableReports.Where(r => r.PrintCollectionType == selectedPrintCollection.Item2));
		}

		private void Close()
		{
			// Any pending edits are saved before ClosingAction runs, so the opener must have set
			// ClosingAction beforehand.
			context.SaveChanges();
			ClosingAction.Invoke();
		}

		private void Export()
		{
			Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog
			{
				DefaultExt = ".json"
			};

			if (dlg.ShowDialog() != true)
			{
				return;
			}

			// Exports the whole printer and definition tables from the database, not just the
			// selected stage.
			string file = General.JsonHelper.SerializeObject(new ExportModel
			{
				Printers = context.Printers.ToList(),
				PrintReportDefinitions = context.PrintReportDefinitions.ToList()
			});

			File.WriteAllText(dlg.FileName, file);
		}

		private void Import()
		{
			Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog
			{
				DefaultExt = ".json"
			};

			if (dlg.ShowDialog() != true)
			{
				return;
			}

			string content = File.ReadAllText(dlg.FileName);
			ExportModel deserializedData = General.JsonHelper.DeserializeData<ExportModel>(content);
			// Imported printers are added next to the existing ones; resetting Id to 0 makes each
			// one insert as a new row, so importing the same file twice gives duplicates.
			foreach (Printer printer in deserializedData.Printers)
			{
				printer.Id = 0;
				context.Printers.Add(printer);
				Printers.Add(printer);
			}

			// Printers are saved first so the definitions relinked below point to stored printers.
			context.SaveChanges();

			foreach (PrintReportDefinition report in deserializedData.PrintReportDefinitions)
			{
				// Definitions are relinked by printer name to the imported printers only; a
				// duplicate name picks the first match, and a definition with no printer keeps none.
				report.Printer = report.Printer == null ? null : deserializedData.Printers.FirstOrDefault(p => p.Name == report.Printer.Name);
				context.PrintReportDefinitions.Add(report);
				PrintDefinitions.Add(report);
			}

			context.SaveChanges();
		}

		#endregion

	}
}
