/*
 * Backs the winner-certificate designer. It holds a list of certificate definitions, each with
 * positioned elements such as static text or pictures, and lets the view add, copy, delete,
 * import, export and preview them. The constructor loads the list first, either from a binary file
 * in the user's Documents folder or, when that file is absent, from a base64 application setting.
 * Only after that does it build the commands and the lookup lists and select the first definition.
 * Adding, copying and importing write the whole list back to that file through Save. Element fonts
 * are recreated from their stored family name after every load and import.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using DataModel.Models;
using General;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Win32;
using Newtonsoft.Json;
using Scrutinus.Reports.BasicPrinting.CompetitionPrinting;
using Scrutinus.Localization;

namespace Scrutinus.Dialogs
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Printing;
    using Scrutinus.Properties;

    namespace DialogViewModels
    {
        public class DesignWinnerCertificateViewModel : ViewModelBase
        {
            private WinnerCertificateDefinition _selectedWinnerCertificateDefinition;
            private WinnerCertificateElement _selectedWinnerCertificateElement;
            private string _textDescription;
            private bool _textIsVisible;

            /// <summary>
            /// Load has to run before the selection at the end, because
            /// WinnerCertificateDefinitions stays null until Load assigns it. The three lookup
            /// lists are filled here once and are never rebuilt.
            /// </summary>
            public DesignWinnerCertificateViewModel()
            {
                Load();

                SaveCommand = new RelayCommand(Save);
                CloseCommand = new RelayCommand(Cancel);
                AddWinnerCertificateDefinitionCommand = new RelayCommand(AddWinnerCertificateDefinition);
                RemoveWinnerCertificateDefinitionCommand = new RelayCommand(RemoveWinnerCertificateDefinition);
                AddElementCommand = new RelayCommand(AddWinnerCertificateElement);
                DeleteElementCommand = new RelayCommand(RemoveWinnerCertificateElement);
                CopyWinnerCertificateDefinitionCommand = new RelayCommand(CopyWinnerCertificate);
                DeleteCertificateCommand = new RelayCommand(DeleteCertificate);
                PrintCommand = new RelayCommand(Print);
                ExportCommand = new RelayCommand(Export);
                ImportCommand = new RelayCommand(Import);

                FillElementTypes();
                FillAlignments();

                // If the list is empty, for example when there is no file and the setting decodes
                // to no bytes, nothing is selected. Commands that check the selection then return
                // early.
                if (WinnerCertificateDefinitions.Count > 0)
                {
                    SelectedWinnerCertificateDefinition = WinnerCertificateDefinitions.First();
                }
            }

            public ICommand AddElementCommand { get; set; }
            public ICommand AddWinnerCertificateDefinitionCommand { get; set; }
            public ICommand CloseCommand { get; set; }
            public ICommand CopyWinnerCertificateDefinitionCommand { get; set; }
            public ICommand DeleteCertificateCommand { get; set; }
            public ICommand DeleteElementCommand { get; set; }
            public ICommand ImportCommand { get; set; }
            public ICommand ExportCommand { get; set; }
            /// <summary>
            /// Pairs each enum value with its localized label so a combo box can show the label and
            /// bind the value; FillElementTypes fills it.
            /// </summary>
            public ObservableCollection<KeyValuePair<WinnerCertificateElementTypes, string>> ElementTypes { get; set; }
            public ObservableCollection<KeyValuePair<HorizontalAlignment, string>> HorizontalAlignments { get; set; }
            /// <summary>
            /// Holds the name typed for a new or copied definition. Add and Copy show a message and
            /// stop while it is null or empty. It is not cleared after use, so the same name can be
            /// applied twice.
            /// </summary>
            public string NewCertificateName { get; set; }
            public ICommand PrintCommand { get; set; }
            public ICommand RemoveWinnerCertificateDefinitionCommand { get; set; }
            public ICommand SaveCommand { get; set; }

            public WinnerCertificateDefinition SelectedWinnerCertificateDefinition
            {
                get { return _selectedWinnerCertificateDefinition; }
                set
                {
                    _selectedWinnerCertificateDefinition = value;
                    RaisePropertyChanged(() => SelectedWinnerCertificateDefinition);
                }
            }

            public WinnerCertificateElement SelectedWinnerCertificateElement
            {
                get { return _selectedWinnerCertificateElement; }
                set
                {
                    _selectedWinnerCertificateElement = value;

                    // Each non-null assignment attaches the handler that updates TextDescription
                    // and TextIsVisible. The handler runs only when a property of the element
                    // changes later, not at the moment of selection. It always reads the currently
                    // selected element, not the sender.
                    if (value != null)
                    {
                        _selectedWinnerCertificateElement.PropertyChanged += SelectedWinnerCertificateElementOnPropertyChanged;
                    }

                    RaisePropertyChanged(() => SelectedWinnerCertificateElement);
                }
            }

            /// <summary>
            /// Caption for the element's free-text field, switched by the property-changed handler
            /// between a static-text label and an image-path label.
            /// </summary>
            public string TextDescription
            {
                get { return _textDescription; }
                set
                {
                    _textDescription = value;
                    RaisePropertyChanged(() => TextDescription);
                }
            }

            public bool TextIsVisible
            {
                get { return _textIsVisible; }
                set
                {
                    _textIsVisible = value;
                    RaisePropertyChanged(() => TextIsVisible);
                }
            }

            public ObservableCollection<KeyValuePair<VerticalAlignment, string>> VerticalAlignments { get; set; }
            public ObservableCollection<WinnerCertificateDefinition> WinnerCertificateDefinitions { get; set; }

            private void AddWinnerCertificateDefinition()
            {
                if (string.IsNullOrEmpty(NewCertificateName))
                {
                    MainWindow.MainWindowHandle.ShowMessageAsync(LocalizationService.Resolve(() => Text.PleaseEnterNameOfCertificate));
                    return;
                }

                // A new definition starts with left and right margins of 1.0 and an empty element
                // list. The list is saved immediately, so the definition is already in the file
                // before it becomes selected.
                var certificate = new WinnerCertificateDefinition
                {
                    CertificateName = NewCertificateName,
                    LeftMargin = 1.0,
                    RightMargin = 1.0,
                    Elements = new ObservableCollection<WinnerCertificateElement>()
                };
                WinnerCertificateDefinitions.Add(certificate);
                Save();

                SelectedWinnerCertificateDefinition = certificate;
            }

            private void AddWinnerCertificateElement()
            {
                // Elements always belong to the selected definition, so with no selection there is
                // nothing to add to.
                if (SelectedWinnerCertificateDefinition == null)
                {
                    return;
                }

                // Every new element is a Class field in 15-point Arial with weight 500, placed at
                // 1,1 and sized 10 by 1 in the definition's units. It becomes the selected element
                // so the editing panel shows it at once.
                WinnerCertificateElement element = new WinnerCertificateElement
                {
                    FontSize = 15.0,
                    Left = 1.0,
                    Top = 1.0,
                    ElementType = WinnerCertificateElementTypes.Class,
                    FontFamily = new FontFamily("Arial"),
                    FontWeight = 500,
                    Width = 10.0,
                    Height = 1.0
                };

                SelectedWinnerCertificateDefinition.Elements.Add(element);
                SelectedWinnerCertificateElement = element;
            }

            private void Cancel()
            {
                CloseWindow();
            }

            private void CloseWindow()
            {
                // The designer is a page of the settings: closing returns there.
                MainWindow.MainWindowHandle.SetActivePage(new Pages.ProgramSettings());
            }

            /// <summary>
            /// Makes a deep copy of the selected definition by serializing it with BinaryFormatter
            /// into memory and reading it back. The copy therefore shares no element objects with
            /// the original. Any exception in this process is swallowed and nothing is added. This
            /// includes a null selection, because BinaryFormatter.Serialize throws on a null graph.
            /// </summary>
            private void CopyWinnerCertificate()
            {
                if (string.IsNullOrEmpty(NewCertificateName))
                {
                    MainWindow.MainWindowHandle.ShowMessage(LocalizationService.Resolve(() => Text.PleaseEnterNewName));
                    return;
                }

                // copy
                var ms = new MemoryStream();
                var bf = new BinaryFormatter();

                try
                {
                    bf.Serialize(ms, SelectedWinnerCertificateDefinition);
                    // The second stream wraps the first stream's buffer and starts at position 0,
                    // so deserialization reads from the beginning without rewinding ms.
                    var ms2 = new MemoryStream(ms.GetBuffer());
                    var newCertificate = bf.Deserialize(ms2) as WinnerCertificateDefinition;
                    if (newCertificate == null)
                    {
                        return;
                    }

                    // Only the name is replaced. Margins and elements carry over from the original
                    // unchanged.
                    newCertificate.CertificateName = NewCertificateName;

                    WinnerCertificateDefinitions.Add(newCertificate);
                    Save();

                    SelectedWinnerCertificateDefinition = newCertificate;
                }
                catch (Exception)
                {
                }
            }

            /// <summary>
            /// Asks for confirmation first, and only a Negative answer stops the delete. The list
            /// change reaches the file the next time Save runs.
            /// </summary>
            private void DeleteCertificate()
            {
                if (SelectedWinnerCertificateDefinition == null)
                {
                    return;
                }

                var result = MainWindow.MainWindowHandle.ShowMessage(LocalizationService.Resolve(() => Text.DeleteWinnerCertificateMessage), LocalizationService.Resolve(() => Text.DeleteWinnerCertificateCaption), MessageDialogStyle.AffirmativeAndNegative);
                if (result == MessageDialogResult.Negative)
                {
                    return;
                }

                WinnerCertificateDefinitions.Remove(SelectedWinnerCertificateDefinition);
                // Clearing the selection keeps the editing panel from showing a definition that is
                // no longer in the list.
                SelectedWinnerCertificateDefinition = null;
            }

            /// <summary>
            /// Builds one entry per enum name. Each label is looked up under a resource key made
            /// from a fixed prefix plus that name; for example, the name Left is resolved under the
            /// key ending in HorizontalAlignment_Left.
            /// </summary>
            private void FillAlignments()
            {
                HorizontalAlignments = new ObservableCollection<KeyValuePair<HorizontalAlignment, string>>();
                foreach (var name in Enum.GetNames(typeof(HorizontalAlignment)))
                {
                    var pair = new KeyValuePair<HorizontalAlignment, string>((HorizontalAlignment)Enum.Parse(typeof(HorizontalAlignment), name), LocalizationService.Resolve("Scrutinus:Text:HorizontalAlignment_" + name));
                    HorizontalAlignments.Add(pair);
                }

                VerticalAlignments = new ObservableCollection<KeyValuePair<VerticalAlignment, string>>();
                foreach (var name in Enum.GetNames(typeof(VerticalAlignment)))
                {
                    var pair = new KeyValuePair<VerticalAlignment, string>((VerticalAlignment)Enum.Parse(typeof(VerticalAlignment), name), LocalizationService.Resolve("Scrutinus:Text:VerticalAlignment_" + name));
                    VerticalAlignments.Add(pair);
                }
            }

            /// <summary>
            /// Same scheme as FillAlignments, using the WinnerCertificateElementTypes_ key prefix,
            /// so every element type needs a matching resource entry.
            /// </summary>
            private void FillElementTypes()
            {
                ElementTypes = new ObservableCollection<KeyValuePair<WinnerCertificateElementTypes, string>>();
                foreach (var name in Enum.GetNames(typeof(WinnerCertificateElementTypes)))
                {
                    var pair = new KeyValuePair<WinnerCertificateElementTypes, string>((WinnerCertificateElementTypes)Enum.Parse(typeof(WinnerCertificateElementTypes), name), LocalizationService.Resolve("Scrutinus:Text:WinnerCertificateElementTypes_" + name));
                    ElementTypes.Add(pair);
                }
            }

            private void Load()
            {
                // Winner Certificates
                byte[] certificates;
                // Once Save has written the file, it takes precedence over the application setting
                // on every later load.
                if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + @"\TPS.net\Certificates.bin"))
                {
                    certificates = File.ReadAllBytes(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + @"\TPS.net\Certificates.bin");
                }
                else
                {
                    certificates = Convert.FromBase64String(Settings.Default.WinnerCertificateDefinitions);
                }

                // Zero bytes give an empty list instead of being passed to the formatter.
                if (certificates.Length == 0)
                {
                    WinnerCertificateDefinitions = new ObservableCollection<WinnerCertificateDefinition>();
                    return;
                }

                var ms = new MemoryStream(certificates);
                var bf = new BinaryFormatter();
                WinnerCertificateDefinitions = (ObservableCollection<WinnerCertificateDefinition>)bf.Deserialize(ms);

                // Each element's FontFamily object is recreated from its FontFamilyString, so
                // elements show their stored font after loading.
                foreach (var definition in WinnerCertificateDefinitions)
                {
                    foreach (var element in definition.Elements)
                    {
                        element.FontFamily = new FontFamily(element.FontFamilyString);
                    }
                }
            }

            /// <summary>
            /// Prints a preview of the selected definition for a sample couple. It opens a fresh
            /// context, takes the first qualified participant of the chosen round, and sets both
            /// place ranges to 1 so place-dependent elements show a winner.
            /// </summary>
            private void Print()
            {
                var context = new ScrutinusContext();

                // The preview prints for a couple, so it takes the first round that has one.
                Round round = context.Rounds.FirstOrDefault(r => r.Qualifieds.Any());
                // With no round that has a qualified couple, nothing is printed and an
                // informational message is shown instead.
                if (round == null)
                {
                    var message = LocalizationService.Resolve(() => Text.CertificatePrinterNoRoundMessage);
                    var caption = LocalizationService.Resolve(() => Text.CertificatePrinterNoRoundCaption);
                    MainWindow.MainWindowHandle.ShowMessage(message, caption, MessageDialogStyle.Affirmative);
                    return;
                }

                var participant = round.Qualifieds.First().Participant;
                participant.PlaceFrom = 1;
                participant.PlaceTo = 1;
                participant.PlaceFromOwnCompetition = 1;
                participant.PlaceToOwnCompetition = 1;
                var printer = new WinnerCertificatePrinter(round, SelectedWinnerCertificateDefinition, new List<Participant> { participant });
                printer.PrintDocument(true, null, PageOrientation.Portrait, 1, "Winner Certificate", null);
            }

            /// <summary>
            /// Unlike DeleteCertificate, this removes the definition without asking and leaves the
            /// selection unchanged.
            /// </summary>
            private void RemoveWinnerCertificateDefinition()
            {
                if (SelectedWinnerCertificateDefinition != null)
                {
                    WinnerCertificateDefinitions.Remove(SelectedWinnerCertificateDefinition);
                }
            }

            private void RemoveWinnerCertificateElement()
            {
                // An element can only be removed when both a definition and an element are
                // selected. It is removed from the selected definition's list only.
                if (SelectedWinnerCertificateDefinition == null || SelectedWinnerCertificateElement == null)
                {
                    return;
                }

                SelectedWinnerCertificateDefinition.Elements.Remove(SelectedWinnerCertificateElement);
            }

            /// <summary>
            /// Serializes the whole collection with BinaryFormatter. If that throws, the method
            /// returns before touching the disk, so the previous file stays as it was.
            /// </summary>
            private void Save()
            {
                var ms = new MemoryStream();
                var bf = new BinaryFormatter();
                try
                {
                    bf.Serialize(ms, WinnerCertificateDefinitions);
                }
                catch (Exception)
                {
                    return;
                }

                var buffer = ms.GetBuffer();

                // The folder under Documents is created on the first save. After that the file is
                // overwritten in full each time.
                if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + @"\TPS.net"))
                {
                    Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + @"\TPS.net");
                }

                // save as a file
                File.WriteAllBytes(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + @"\TPS.net\Certificates.bin", buffer);
            }

            private void SelectedWinnerCertificateElementOnPropertyChanged(object sender,
                PropertyChangedEventArgs propertyChangedEventArgs)
            {
                if (_selectedWinnerCertificateElement == null)
                {
                    return;
                }

                // The text field is shown only for StaticText and Picture, each with its own
                // caption. Every other type hides it, and the previous caption is kept.
                if (_selectedWinnerCertificateElement.ElementType == WinnerCertificateElementTypes.StaticText)
                {
                    TextDescription = LocalizationService.Resolve(() => Text.StaticText);
                    TextIsVisible = true;
                }
                else if (_selectedWinnerCertificateElement.ElementType == WinnerCertificateElementTypes.Picture)
                {
                    TextDescription = LocalizationService.Resolve(() => Text.PathToImageFile);
                    TextIsVisible = true;
                }
                else
                {
                    TextIsVisible = false;
                }
            }

            /// <summary>
            /// Appends the definitions from a chosen JSON file to the current list rather than
            /// replacing it. It then selects the first definition of the combined list and saves.
            /// Cancelling the dialog changes nothing.
            /// </summary>
            private void Import()
            {
                OpenFileDialog ofd = new OpenFileDialog();
                ofd.DefaultExt = ".json";
                var result = ofd.ShowDialog();
                if (result != true)
                {
                    return;
                }

                var file = File.ReadAllText(ofd.FileName);
                var definitions = JsonHelper.DeserializeData<ObservableCollection<WinnerCertificateDefinition>>(file);
                foreach (var definition in definitions)
                {
                    foreach (var element in definition.Elements)
                    {
                        // Fonts are recreated here for the same reason as in Load, so imported
                        // elements render with their stored family.
                        element.FontFamily = new FontFamily(element.FontFamilyString);
                    }
                    WinnerCertificateDefinitions.Add(definition);
                }

                if (WinnerCertificateDefinitions.Any())
                {
                    SelectedWinnerCertificateDefinition = WinnerCertificateDefinitions.First();
                }

                Save();
            }

            /// <summary>
            /// Writes the whole list, not only the selected definition, as JSON to the chosen file.
            /// Cancelling the dialog writes nothing.
            /// </summary>
            private void Export()
            {
                SaveFileDialog sfd = new SaveFileDialog();
                sfd.DefaultExt = ".json";
                string data;
                var result = sfd.ShowDialog();
                if (result != true)
                {
                    return;
                }

                data = JsonHelper.SerializeObject(WinnerCertificateDefinitions, null);
                File.WriteAllText(sfd.FileName, data);
            }
        }
    }
}
