/*
 * Holds the page view model the wizard currently shows and replaces it whenever the flip engine
 * reports a new page. The constructor builds the engine with this class's CreatePageFactory as the
 * callback, then shows the start page itself to match the engine's starting state. Each page view
 * model receives the same model object and the engine's single flip command, so every page both
 * edits the shared model and triggers navigation through the engine.
 */
using LicenseWizard.Model;
using LicenseWizard.Model.Engine;
using LicenseWizard.Model.Enums;
using System.ComponentModel;

namespace LicenseWizard.ViewModel
{
  public class LicenseWizardViewModel : INotifyPropertyChanged
  {
    #region поля класса

    //сам движок листания страничек
    LicenseWizard.Model.Engine.FlipCommandEngine _flipEngine;

    //моедль-приложения
    LicenseWizardModel _wizardModel = Singleton<LicenseWizardModel>.Instance;

    //текущий объект страницы
    PageViewModelBase _current;

    #endregion

    #region конструктор

    public LicenseWizardViewModel()
    {
      // The engine must exist before the first CreatePageFactory call, because every page is built
      // with _flipEngine.FlipCommand.
      _flipEngine = new FlipCommandEngine(_wizardModel, CreatePageFactory);

      // The engine does not call the callback for its starting page, so the start page is shown
      // here.
      CreatePageFactory(EPageTypes.eStartPage);
    }
    #endregion

    #region методы

    /// <summary>
    /// Maps a page type to a new view model; a type with no case leaves CurrentPage as it was. Each
    /// call creates a fresh object, so a revisited page gets a new view model.
    /// </summary>
    void CreatePageFactory(EPageTypes eTypeToCreate)
    {
      switch (eTypeToCreate)
      {
        case (EPageTypes.eStartPage):
          {
            CurrentPage = new StartPageViewModel(_wizardModel, _flipEngine.FlipCommand);
            break;
          }
        case (EPageTypes.eProjectPropertiesPage):
          {
            CurrentPage = new ProjectPropertiesViewModel(_wizardModel, _flipEngine.FlipCommand);
            break;
          }
        case (EPageTypes.eRouteSelectPage):
          {
            CurrentPage = new RouteSelectPageViewModel(_wizardModel, _flipEngine.FlipCommand);
            break;
          }
        case (EPageTypes.eTaskSelectPage):
          {
            CurrentPage = new TaskSelectPageViewModel(_wizardModel, _flipEngine.FlipCommand);
            break;
          }
        case (EPageTypes.eApplicationSelectPage):
          {
            CurrentPage = new ApplicationSelectPageViewModel(_wizardModel, _flipEngine.FlipCommand);
            break;
          }
        case (EPageTypes.eAdditionalLicensingOptionsPage):
          {
            CurrentPage = new AdditionalLicensingOptionsViewModel(_wizardModel, _flipEngine.FlipCommand);
            break;
          }
        case (EPageTypes.eAdditionalAutoprotectionOptionsPage):
          {
            CurrentPage = new AdditionalAutoprotectionOptionsViewModel(_wizardModel, _flipEngine.FlipCommand);
            break;
          }
        case (EPageTypes.eMsgTextChange):
          {
            CurrentPage = new MessageTextChangeViewModel(_wizardModel, _flipEngine.FlipCommand);
            break;
          }
        case (EPageTypes.eDongleSelectPage):
          {
            CurrentPage = new DongleSelectPageViewModel(_wizardModel, _flipEngine.FlipCommand);
            break;
          }
        case (EPageTypes.eDongleGeneralFieldsPage):
          {
            CurrentPage = new DonglePropertiesPageViewModel(_wizardModel, _flipEngine.FlipCommand);
            break;
          }
        case (EPageTypes.eObfuscationPage):
          {
            CurrentPage = new ObfuscationPageViewModel(_wizardModel, _flipEngine.FlipCommand);
            break;
          }
        case (EPageTypes.eReplicationPage):
          {
            CurrentPage = new ReplicationPageViewModel(_wizardModel, _flipEngine.FlipCommand);
            break;
          }
        case(EPageTypes.eUpdatePage):
          {
            CurrentPage = new UpdatePageViewModel(_wizardModel, _flipEngine.FlipCommand);
            break;
          }
        case (EPageTypes.eFinalPage):
          {
            CurrentPage = new FinalPageViewModel(_wizardModel, _flipEngine.FlipCommand);
            break;
          }
        case (EPageTypes.eAnswerSendWaySelectPage):
          {
            CurrentPage = new AnswerSendWaySelectViewModel(_wizardModel, _flipEngine.FlipCommand);
            break;
          }
        case (EPageTypes.eResponseWaitingPage):
          {
            CurrentPage = new ResponseWaitingPageModel(_wizardModel, _flipEngine.FlipCommand);
            break;
          }
      }
    }

    #endregion

    #region свойства


    /// <summary>
    /// The setter raises PropertyChanged only when a different object is assigned; every page built
    /// by CreatePageFactory is a new object, so each flip notifies the view.
    /// </summary>
    public PageViewModelBase CurrentPage
    {
      get
      {
        return _current;
      }

      set
      {
        if (value == _current) return;
        _current = value;
        OnPropertyChanged("CurrentPage");
      }
    }

    #endregion

    #region PropertyChangedEventHandlere

    public event PropertyChangedEventHandler PropertyChanged;
    void OnPropertyChanged(string propertyName)
    {
      // The event is raised only when at least one handler is attached.
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion
  }
}
