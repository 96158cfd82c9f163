/*
 * Drives page-to-page navigation of a wizard as a small state machine. The engine holds one
 * handler object for the page on screen, and each handler maps a flip cause to the page that
 * should come next, sometimes changing the model's CurrentEnvironmentMode on the way. The single
 * FlipCommand runs Flip, which asks the current handler for a target, swaps in a new handler for
 * that page, and then calls the page-creation callback so the caller can show the matching view.
 * When a handler returns its own page type, nothing is swapped and the callback is not called.
 * Handlers read project settings through the engine's private model field, so a mode set on one
 * page steers the choices made on later pages.
 */
using System;
using System.Linq;
using System.Windows;
using LicenseWizard.Model.Enums;



namespace LicenseWizard.Model.Engine
{
  /// <summary>
  /// Owns the current handler; the nested handlers reach the private model field through the engine
  /// reference each of them is given.
  /// </summary>
  class FlipCommandEngine
  {
    /// <summary>
    /// Created on the first read of FlipCommand and reused afterwards, so every page that reads the
    /// property receives the same command object.
    /// </summary>
    private RelayCommand<object> _flipCommand;
    /// <summary>
    /// Handler for the page now shown; it starts as the start-page handler and is replaced only by
    /// FPageFactoryMethod.
    /// </summary>
    private FPage _fCurrent;

    //фабрика методов для странички
    private Action<EPageTypes> _createPageFactoryMethod;
    //модель-приложения
    private LicenseWizardModel _licenseProject;


    /// <summary>
    /// конструктор для перелистывания страничек
    /// </summary>
    public FlipCommandEngine(LicenseWizardModel licenseProject, Action<EPageTypes> createPageFactoryMethod)
    {
      _licenseProject = licenseProject;
      // Called after each successful flip with the new page type; the caller uses it to build the
      // view for that page.
      _createPageFactoryMethod = createPageFactoryMethod;

      // The engine begins on the start page, but the callback is not called here, so the caller
      // has to show the start page itself.
      _fCurrent = new FStartPage(this);
    }

    /// <summary>
    /// возвращает true - если обработали, иначе возвращает false, если не обработали
    /// </summary>
    bool FPageFactoryMethod(EPageTypes pageFlipTo)
    {
      // A handler that wants to stay put returns its own type; returning false keeps the current
      // handler and skips the callback, so the shown page is not rebuilt.
      if (pageFlipTo == _fCurrent.PageType) return false;

      // Each target gets a fresh handler, and handlers keep no state of their own, so nothing
      // carries over from an earlier visit to the same page. An enum value with no case here
      // leaves _fCurrent unchanged but still returns true, so the callback is then called with the
      // current page type.
      switch (pageFlipTo)
      {
        case EPageTypes.eStartPage: _fCurrent = new FStartPage(this); break;
        case EPageTypes.eProjectPropertiesPage: _fCurrent = new FProjectPropertiesPage(this); break;
        case EPageTypes.eRouteSelectPage: _fCurrent = new FRouteSelectPage(this); break;
        case EPageTypes.eTaskSelectPage: _fCurrent = new FTaskSelectPage(this); break;
        case EPageTypes.eApplicationSelectPage: _fCurrent = new FApplicationSelectPage(this); break;
        case EPageTypes.eAdditionalLicensingOptionsPage: _fCurrent = new FAdditionalLicensingOptionsPage(this); break;
        case EPageTypes.eAdditionalAutoprotectionOptionsPage: _fCurrent = new FAdditionalAutoprotectionOptionsPage(this); break;
        case EPageTypes.eMsgTextChange: _fCurrent = new FMessageTextChangePage(this); break;
        case EPageTypes.eDongleSelectPage: _fCurrent = new FDongleSelectPage(this); break;
        case EPageTypes.eDongleGeneralFieldsPage: _fCurrent = new FDongleGeneralFieldsPage(this); break;
        case EPageTypes.eReplicationPage: _fCurrent = new FReplicationPage(this); break;
        case EPageTypes.eFinalPage: _fCurrent = new FFinalPage(this); break;
        case EPageTypes.eObfuscationPage: _fCurrent = new FObfuscationPage(this); break;
        case EPageTypes.eUpdatePage: _fCurrent = new FUpdatePage(this); break;
        case EPageTypes.eAnswerSendWaySelectPage: _fCurrent = new FAnswerSendWaySelectPage(this); break;
        case EPageTypes.eResponseWaitingPage: _fCurrent = new FResponseWaitingPage(this); break;
      }

      return true;
    }


    /// <summary>
    /// Exposes Flip as the command for the pages' navigation controls; its parameter must be an
    /// EFlipCause value, or the current handler throws ArgumentException.
    /// </summary>
    public System.Windows.Input.ICommand FlipCommand
    {
      get
      {
        return _flipCommand ?? (_flipCommand = new RelayCommand<object>(Flip));
      }
    }

    /// <summary>
    /// пробует перелистнуть страницу
    /// запускается при каждом нажатии на любую крутилку переключения страничек
    /// </summary>
    void Flip(object commandParameter)
    {
      // The current handler decides before it is replaced, because its decision reads
      // CurrentEnvironmentMode and may also change it.
      EPageTypes pageTypeToFlip = _fCurrent.Flip(commandParameter);    //вычисляем, что нужно перелистывать
      bool rezult = FPageFactoryMethod(pageTypeToFlip);           //перелистываем

      if(rezult == true)
      {
        // Uses the new handler's type rather than pageTypeToFlip, so the built view always matches
        // the engine's state.
        _createPageFactoryMethod(_fCurrent.PageType);
      }
    }
    #region классы-обработчики для перехода между страницами




    /// <summary>
    /// Base for the page handlers: each knows its own page type and keeps a reference to the engine
    /// so it can read and update the shared model.
    /// </summary>
    abstract class FPage
    {
      protected FlipCommandEngine _flipEngine;
      protected readonly EPageTypes _pageType;
      

      protected FPage(FlipCommandEngine flipEngine, EPageTypes pageType)
      {
        _flipEngine = flipEngine;
        _pageType = pageType;
      }

      public EPageTypes PageType
      {
        get
        {
          return _pageType;
        }
      }


      /// <summary>
      /// Returns the page to move to for the given cause; returning PageType means staying on this
      /// page.
      /// </summary>
      public abstract EPageTypes Flip(object commandParameter);
    }


    class FStartPage : FPage
    {
      public FStartPage(FlipCommandEngine flipEngine)
        : base(flipEngine, EPageTypes.eStartPage)
      { }

      public override EPageTypes Flip(object commandParameter)
      {
        // Only a boxed EFlipCause is accepted; any other parameter, including null, throws.
        if (!(commandParameter is EFlipCause)) throw new ArgumentException();

        // Starting from this page's own type means any cause not handled below keeps the wizard on
        // the start page.
        EPageTypes pageTypeToFlip = PageType;

        switch ((EFlipCause)commandParameter)
        {
          // Opening an existing project goes straight to route selection and marks the session as
          // opening.
          case EFlipCause.eFlipExistingProjectOpened:
            {
              pageTypeToFlip = EPageTypes.eRouteSelectPage;
              _flipEngine._licenseProject.CurrentEnvironmentMode = EEnvironmentMode.eOpenProject;
              break;
            }

          // An empty template needs its properties filled in first, so it goes to the properties
          // page.
          case EFlipCause.eFlipEmptyProjectTemplateSelected:
            {
              pageTypeToFlip = EPageTypes.eProjectPropertiesPage;
              _flipEngine._licenseProject.CurrentEnvironmentMode = EEnvironmentMode.eCreateProject;
              break;
            }

          // A ready template skips the properties page but still counts as creating a project.
          case EFlipCause.eFlipProjectTemplateSelected:
            {
              _flipEngine._licenseProject.CurrentEnvironmentMode = EEnvironmentMode.eCreateProject;
              pageTypeToFlip = EPageTypes.eRouteSelectPage;
              break;
            }
        }

        return pageTypeToFlip;
      }
    }    //общий класс для стартовой страницы





    /// <summary>
    /// Chooses the page after route selection from the environment mode and the project's dongle
    /// settings.
    /// </summary>
    class FRouteSelectPage : FPage
    {
      public FRouteSelectPage(FlipCommandEngine flipEngine)
        : base(flipEngine, EPageTypes.eRouteSelectPage)
      { }

      public override EPageTypes Flip(object commandParameter)
      {
        if (!(commandParameter is EFlipCause)) throw new ArgumentException();

        EPageTypes pageTypeToFlip;
        pageTypeToFlip = PageType;


        // Any cause other than eFlipNext is handled as going back.
        if (EFlipCause.eFlipNext == (EFlipCause)commandParameter)
        {
          //создание копии проекта
          if (EEnvironmentMode.eCreateProjectCopy == _flipEngine._licenseProject.CurrentEnvironmentMode)
          {
            // A project copy is treated as an open project from here on, so the branch below and
            // later pages follow the opening path.
            _flipEngine._licenseProject.CurrentEnvironmentMode = EEnvironmentMode.eOpenProject;
          }

          //логика для перелистывания, основанная на типе проекта (проекта/шаблона - режим проекта должен быть определен выше)
          if (EEnvironmentMode.eOpenProject == _flipEngine._licenseProject.CurrentEnvironmentMode)     //открытие проекта
          {
            // A finished project with MaskAuto set goes to the task choice; otherwise the path
            // depends on whether a first dongle is used. Example: FinishedProject true, MaskAuto
            // false and FirstDongleUsed false lead to eApplicationSelectPage.
            if (_flipEngine._licenseProject.Project.FinishedProject &&
                _flipEngine._licenseProject.Project.ProjectType.MaskAuto)
            {
              pageTypeToFlip = EPageTypes.eTaskSelectPage;
            }
            else
            {
              if (_flipEngine._licenseProject.Project.ProjectType.FirstDongleUsed)
              {
                // The general-fields page is chosen only when the first dongle model passes
                // EDongleModelHelper.SPUsed and CreateSPDongle is set; otherwise the dongle has to
                // be selected first.
                pageTypeToFlip = (EDongleModelHelper.SPUsed(_flipEngine._licenseProject.Project.ProjectType.FirstDongleModel)
                                  && _flipEngine._licenseProject.Project.ProjectType.CreateSPDongle)
                                  ? EPageTypes.eDongleGeneralFieldsPage : EPageTypes.eDongleSelectPage;
              }
              else
              {
                pageTypeToFlip = EPageTypes.eApplicationSelectPage;
              }
            }
          }
          
          else                                                                              //создание проекта
          {
            // Every mode other than opening lands in this branch, which applies the same dongle
            // rule as opening but never goes to the task page.
            if (_flipEngine._licenseProject.ProjectTemplate.FirstDongleUsed)
            {
              pageTypeToFlip = (EDongleModelHelper.SPUsed(_flipEngine._licenseProject.Project.ProjectType.FirstDongleModel) 
                                && _flipEngine._licenseProject.Project.ProjectType.CreateSPDongle) 
                                ?  EPageTypes.eDongleGeneralFieldsPage : EPageTypes.eDongleSelectPage;
            }
            else
            {
              pageTypeToFlip = EPageTypes.eApplicationSelectPage;
            }
          }
        }       //обработка события, что нужно листать вперед
        else
        {     //назад
          // These three checks are separate ifs; a mode not listed, such as eOverProtect, leaves
          // the target equal to this page, so going back does nothing.
          if (EEnvironmentMode.eOpenProject == _flipEngine._licenseProject.CurrentEnvironmentMode)       //открытие
          {
            pageTypeToFlip = EPageTypes.eStartPage;
          }
          if(EEnvironmentMode.eCreateProject == _flipEngine._licenseProject.CurrentEnvironmentMode)      //создание
          {
            pageTypeToFlip = EPageTypes.eProjectPropertiesPage;
          }
          if(EEnvironmentMode.eCreateProjectCopy == _flipEngine._licenseProject.CurrentEnvironmentMode)      //создание копии
          {
            // Returning to the task page only happens while the mode is still eCreateProjectCopy,
            // because going forward from here switches it to eOpenProject.
            pageTypeToFlip = EPageTypes.eTaskSelectPage;
          }
          
        }       //обработка события, что нужно листать назад

        return pageTypeToFlip;
      }
    }        //обработка событий листания с страницы выбора маршрута




    /// <summary>
    /// Next always goes to route selection; any other cause goes back to the start page.
    /// </summary>
    class FProjectPropertiesPage : FPage
    {
      public FProjectPropertiesPage(FlipCommandEngine flipEngine)
        : base(flipEngine, EPageTypes.eProjectPropertiesPage)
      { }

      public override EPageTypes Flip(object commandParameter)
      {
        if (!(commandParameter is EFlipCause)) throw new ArgumentException();

        EPageTypes pageTypeToFlip;
        pageTypeToFlip = PageType;

        if((EFlipCause)commandParameter == EFlipCause.eFlipNext)
        {
          pageTypeToFlip = EPageTypes.eRouteSelectPage;
        }
        else
        {
          pageTypeToFlip = EPageTypes.eStartPage;
        }

        return pageTypeToFlip;
      }
    }    //обработка событий листания с страницы свойств проекта





    /// <summary>
    /// Turns the chosen task into both a target page and an environment mode that later pages read.
    /// </summary>
    class FTaskSelectPage : FPage
    {
      public FTaskSelectPage(FlipCommandEngine flipEngine)
        : base(flipEngine, EPageTypes.eTaskSelectPage)
      { }

      public override EPageTypes Flip(object commandParameter)
      {
        if (!(commandParameter is EFlipCause)) throw new ArgumentException();

        EPageTypes pageTypeToFlip;
        pageTypeToFlip = PageType;

        //определяем что нужно делать - защищать или редактировать
        switch ((EFlipCause)commandParameter)
        {
          // Protecting goes to dongle selection only when a first dongle is used and it is not the
          // SPUsed-with-CreateSPDongle case; otherwise it goes straight to the application page.
          // Example: FirstDongleUsed true, SPUsed true and CreateSPDongle false give
          // eDongleSelectPage.
          case EFlipCause.eFlipTaskOverProtect:
            {
              pageTypeToFlip = (_flipEngine._licenseProject.Project.ProjectType.FirstDongleUsed 
                                && (!EDongleModelHelper.SPUsed(_flipEngine._licenseProject.Project.ProjectType.FirstDongleModel) 
                                    || !_flipEngine._licenseProject.Project.ProjectType.CreateSPDongle)) 
                                  ? EPageTypes.eDongleSelectPage : EPageTypes.eApplicationSelectPage;
              // The target chosen above does not depend on the mode, but later pages read
              // eOverProtect to choose their back and next steps.
              _flipEngine._licenseProject.CurrentEnvironmentMode = EEnvironmentMode.eOverProtect;
              break; 

            }
          case EFlipCause.eFlipTaskReplication:
            { 
              pageTypeToFlip = EPageTypes.eReplicationPage;
              _flipEngine._licenseProject.CurrentEnvironmentMode = EEnvironmentMode.eReplication;
              break; 
            }
          case EFlipCause.eFlipTaskUpdate:
            { 
              // Update goes straight to the application page for an SPUsed model with
              // CreateSPDongle; for any other model the update page is shown first.
              pageTypeToFlip = EDongleModelHelper.SPUsed(_flipEngine._licenseProject.Project.ProjectType.FirstDongleModel) && _flipEngine._licenseProject.Project.ProjectType.CreateSPDongle ? EPageTypes.eApplicationSelectPage : EPageTypes.eUpdatePage;
              _flipEngine._licenseProject.CurrentEnvironmentMode = EEnvironmentMode.eUpdate;
              break; 
            }
          case EFlipCause.eFlipTaskCreateCopy:
            {
              // Route selection then sends back to this page and, going forward, turns the mode
              // into eOpenProject.
              _flipEngine._licenseProject.CurrentEnvironmentMode = EEnvironmentMode.eCreateProjectCopy;
              pageTypeToFlip = EPageTypes.eRouteSelectPage;
              break;
            }
          case EFlipCause.eFlipTaskOpenEdit:
            {
              // Edit keeps the current environment mode and picks the first dongle page or the
              // application page by the same rule as route selection.
              pageTypeToFlip = _flipEngine._licenseProject.Project.ProjectType.FirstDongleUsed ? 
                                 EDongleModelHelper.SPUsed(_flipEngine._licenseProject.Project.ProjectType.FirstDongleModel) && _flipEngine._licenseProject.Project.ProjectType.CreateSPDongle
                                      ? EPageTypes.eDongleGeneralFieldsPage : EPageTypes.eDongleSelectPage 
                                 : EPageTypes.eApplicationSelectPage;
              break;
            }
          case EFlipCause.eFlipBack:
            {
              pageTypeToFlip = EPageTypes.eStartPage;
              break;
            }
          // Unlike most handlers, an unknown cause here throws instead of staying on the page.
          default:
            {
              throw new ArgumentException();
            }
        }

        return pageTypeToFlip;
      }
    }   //обработка событий листания с страницы выбора задачи





    class FDongleSelectPage : FPage
    {
      public FDongleSelectPage(FlipCommandEngine flipEngine)
        : base(flipEngine, EPageTypes.eDongleSelectPage)
      { }

      public override EPageTypes Flip(object commandParameter)
      {
        if (!(commandParameter is EFlipCause)) throw new ArgumentException();

        EPageTypes pageTypeToFlip;
        pageTypeToFlip = PageType;

        if ((EFlipCause)commandParameter == EFlipCause.eFlipNext)
        {
          // Next shows general fields only with MaskAuto set and outside the protect task; while
          // protecting it always goes to the application page.
          if (_flipEngine._licenseProject.Project.ProjectType.MaskAuto &&
              EEnvironmentMode.eOverProtect != _flipEngine._licenseProject.CurrentEnvironmentMode)
          {
            pageTypeToFlip = EPageTypes.eDongleGeneralFieldsPage;
          }
          else
          {
            pageTypeToFlip = EPageTypes.eApplicationSelectPage;
          }
        }
        else
        {
          // Back returns to the task page while protecting and to the start page in every other
          // mode.
          if (EEnvironmentMode.eOverProtect != _flipEngine._licenseProject.CurrentEnvironmentMode)
          {
            pageTypeToFlip = EPageTypes.eStartPage;
          }
          else
          {
            pageTypeToFlip = EPageTypes.eTaskSelectPage;
          }
        }

        return pageTypeToFlip;
      }
    }     //обработка событий листания с страницы выбора типа ключа





    /// <summary>
    /// обработка событий листания с страницы интерфейса для редактирования настроек выходных файлов дополнительных виртуальных ключей
    /// </summary>
    class FDongleGeneralFieldsPage : FPage
    {
      public FDongleGeneralFieldsPage(FlipCommandEngine flipEngine)
        : base(flipEngine, EPageTypes.eDongleGeneralFieldsPage)
      { }

      /// <summary>
      /// в зависимости от значения надо либо перелистнуть страницу, или обработать пользовательский ввод
      /// </summary>
      public override EPageTypes Flip(object commandParameter)
      {
        if (!(commandParameter is EFlipCause)) throw new ArgumentException();

        EPageTypes pageTypeFlipTo = PageType;


        // Computed before the cause check, but only the back step uses it.
        bool replicationOrProtectionUpdateEnvironmentMode = (EEnvironmentMode.eReplication == _flipEngine._licenseProject.CurrentEnvironmentMode) ||
                                                            (EEnvironmentMode.eUpdate == _flipEngine._licenseProject.CurrentEnvironmentMode);
        //листнули вперед
        if ((EFlipCause)commandParameter == EFlipCause.eFlipNext)
        {
          pageTypeFlipTo = EPageTypes.eApplicationSelectPage;
        }                     //обработка события, when user wants to flip to next page
        else
        {
          // In replication or update mode, back goes to the application page just as next does.
          if (replicationOrProtectionUpdateEnvironmentMode)
          {            //если режим - репликации или обновления, то возвращаемся к выбору приложения
            pageTypeFlipTo = EPageTypes.eApplicationSelectPage;
          }
          //если режим - создание нового проекта, то нужно вернутся и дополнительно посмотреть, что мы создавали - физический ключ или образ
          else
          {
            // In other modes an SPUsed model with CreateSPDongle goes back to the start page; any
            // other model goes back to dongle selection.
            if (EDongleModelHelper.SPUsed(_flipEngine._licenseProject.Project.ProjectType.FirstDongleModel) &&
                _flipEngine._licenseProject.Project.ProjectType.CreateSPDongle)
              pageTypeFlipTo = EPageTypes.eStartPage;
            else pageTypeFlipTo = EPageTypes.eDongleSelectPage;
          }
        }


        return pageTypeFlipTo;
      }
    }

    class FApplicationSelectPage : FPage
    {
      public FApplicationSelectPage(FlipCommandEngine flipEngine)
        : base(flipEngine, EPageTypes.eApplicationSelectPage)
      { }
      public override EPageTypes Flip(object commandParameter)
      {
        if (!(commandParameter is EFlipCause)) throw new ArgumentException();

        EPageTypes pageTypeFlipTo = PageType;
        // Next goes to the final page in update mode or when no license has PEFormat false.
        // Example: two licenses both with PEFormat true give a count of 0 and the final page,
        // while one license with PEFormat false leads to the next settings page. Causes not listed
        // below keep this page.
        switch ((EFlipCause)commandParameter)
        {
          //обработка события, what user wants to flip to next page
          case EFlipCause.eFlipNext:
            {
              //если мы в режиме обновления, либо в ключе нет ни одного PE-лицензионного файла, то переходим к листанию финальной страницы
              //иначе идем дальше в лист обфускации
              pageTypeFlipTo = ((EEnvironmentMode.eUpdate == _flipEngine._licenseProject.CurrentEnvironmentMode)
                                 || (_flipEngine._licenseProject.Project.Licenses.Count(lic => lic.PEFormat == false) == 0))
                                 ? EPageTypes.eFinalPage : EPageTypes.eObfuscationPage;
              break;
            }
          //обработка события, what user wants to flip to back page
          case EFlipCause.eFlipBack:
            {
              //если мы в режиме репликации - то "назад" - значит, обратно на репликацию надо листать
              if (EEnvironmentMode.eReplication == _flipEngine._licenseProject.CurrentEnvironmentMode)
              {
                // In replication mode, back always goes to the replication page.
                pageTypeFlipTo = EPageTypes.eReplicationPage;
              }
              //если мы в режиме обновления виртуального или гибридного ключа - то назад - на страницу выбора задачи
              else if (EEnvironmentMode.eUpdate == _flipEngine._licenseProject.CurrentEnvironmentMode)
              {
                // In update mode an SPUsed model with CreateSPDongle goes back to the task page,
                // mirroring the task page's direct jump here; other models go back to the update
                // page.
                pageTypeFlipTo = EDongleModelHelper.SPUsed(_flipEngine._licenseProject.Project.ProjectType.FirstDongleModel) && _flipEngine._licenseProject.Project.ProjectType.CreateSPDongle ? EPageTypes.eTaskSelectPage : EPageTypes.eUpdatePage;
              }
                //если мы в режиме защиты - то назад - на страницу выбора диалогового окна
              else if (EEnvironmentMode.eOverProtect == _flipEngine._licenseProject.CurrentEnvironmentMode)
              {
                // Mirrors the task page's forward rule for protecting: dongle selection when that
                // condition holds, the task page otherwise.
                pageTypeFlipTo = (_flipEngine._licenseProject.Project.ProjectType.FirstDongleUsed
                                  && (!EDongleModelHelper.SPUsed(_flipEngine._licenseProject.Project.ProjectType.FirstDongleModel)
                                      || !_flipEngine._licenseProject.Project.ProjectType.CreateSPDongle))
                                    ? EPageTypes.eDongleSelectPage : EPageTypes.eTaskSelectPage;
              }
              else
              {
                //если мы еще только создаем проект - то назад - либо к свойствам или выбору типа ключей
                //либо - на стартовую страницу
                pageTypeFlipTo = _flipEngine._licenseProject.Project.ProjectType.FirstDongleUsed
                                   ? (_flipEngine._licenseProject.Project.ProjectType.MaskAuto
                                        ? EPageTypes.eDongleGeneralFieldsPage : EPageTypes.eDongleSelectPage)
                                   : EPageTypes.eStartPage;
              }

              break;
            }
          //обработка события, что нужно перелистнуть на страницу настроек сторонних библиотек
          case EFlipCause.eFlipAdditionalLicensingOptions:
            {
              // The licensing, protection and message sub-pages return here on any cause; the
              // general-fields page returns here only on next, or on back in replication or update
              // mode.
              pageTypeFlipTo = EPageTypes.eAdditionalLicensingOptionsPage;
              break;
            }
          case EFlipCause.eFlipAdditionalProtectingOptions:
            {
              pageTypeFlipTo = EPageTypes.eAdditionalAutoprotectionOptionsPage;
              break;
            }
          case EFlipCause.eFlipChangeMessageText:
            {
              pageTypeFlipTo = EPageTypes.eMsgTextChange;
              break;
            }
          case EFlipCause.eFlipDongleGeneralFields:
            {
              pageTypeFlipTo = EPageTypes.eDongleGeneralFieldsPage;
              break;
            }
        }

        return pageTypeFlipTo;
      }
    }    //обработка событий листания с страницы выбора приложения

    class FMessageTextChangePage : FPage
    {
      public FMessageTextChangePage(FlipCommandEngine flipEngine)
        : base(flipEngine, EPageTypes.eMsgTextChange)
      { }
      public override EPageTypes Flip(object commandParameter)
      {
        if (!(commandParameter is EFlipCause)) throw new ArgumentException();

        EPageTypes pageTypeFlipTo = PageType;

        // The initial PageType value is overwritten at once, so any valid cause returns to the
        // application page.
        pageTypeFlipTo = EPageTypes.eApplicationSelectPage;

        return pageTypeFlipTo;
      }
    }    //обработка событий листания с страницы интерфейса для изменения текста сообщений об ошибках

    /// <summary>
    /// Next ends at the final page; any other cause goes back to the application page.
    /// </summary>
    class FObfuscationPage : FPage
    {
      public FObfuscationPage(FlipCommandEngine flipEngine)
        : base(flipEngine, EPageTypes.eObfuscationPage)
      { }
      public override EPageTypes Flip(object commandParameter)
      {
        if (!(commandParameter is EFlipCause)) throw new ArgumentException();

        EPageTypes pageTypeFlipTo = PageType;

        //если пользователь решил, что хочет лента перелистнуть на след страницу
        if ((EFlipCause)commandParameter == EFlipCause.eFlipNext)
        {
          pageTypeFlipTo = EPageTypes.eFinalPage;
        }       //обработка события, when user want to flip to next page
        else
        {
          pageTypeFlipTo = EPageTypes.eApplicationSelectPage;
        }

        return pageTypeFlipTo;
      }
    }

    class FReplicationPage : FPage
    {
      public FReplicationPage(FlipCommandEngine flipEngine)
        : base(flipEngine, EPageTypes.eReplicationPage)
      { }
      public override EPageTypes Flip(object commandParameter)
      {
        if (!(commandParameter is EFlipCause)) throw new ArgumentException();

        EPageTypes pageTypeFlipTo = PageType;

        //если мы должны перелистнуть проект назад - на страничку выбора типа задачи
        if ((EFlipCause)commandParameter == EFlipCause.eFlipBack)
        {
          // Back leads to the task page, where replication mode was set.
          pageTypeFlipTo = EPageTypes.eTaskSelectPage;
        }
        //если мы хотим изменить настройки лицензирования - на страничку выбора приложения
        else if (EFlipCause.eFlipChangeLicensingOptions == (EFlipCause)commandParameter)
        {
          pageTypeFlipTo = EPageTypes.eApplicationSelectPage;
        }
        //иначе выходим из программы
        else
        {
          // Any cause other than back or changing licensing options closes the main window. The
          // method still returns this page's type, so the engine keeps its handler and builds no
          // new view.
          Application.Current.MainWindow.Close();
        }

        return pageTypeFlipTo;
      }
    }      //обработка событий листания с страницы репликации

    /// <summary>
    /// Back returns to the task page; every other cause moves on to the application page.
    /// </summary>
    class FUpdatePage : FPage
    {
      public FUpdatePage(FlipCommandEngine flipEngine)
        : base(flipEngine, EPageTypes.eUpdatePage)
      { }
      public override EPageTypes Flip(object commandParameter)
      {
        if (!(commandParameter is EFlipCause)) throw new ArgumentException();

        EPageTypes pageTypeFlipTo = PageType;

        //если нажали на кнопку "назад" - перелистнуть на страницу задачи
        if ((EFlipCause)commandParameter == EFlipCause.eFlipBack)
        {
          pageTypeFlipTo = EPageTypes.eTaskSelectPage;
        }
        //в остальных случаях переходим к обработке настроек приложения
        else
        {
          pageTypeFlipTo = EPageTypes.eApplicationSelectPage;
        }

        return pageTypeFlipTo;
      }
    }           //обработка событий листания с страницы обновления

    class FAdditionalLicensingOptionsPage : FPage
    {
      public FAdditionalLicensingOptionsPage(FlipCommandEngine flipEngine)
        : base(flipEngine, EPageTypes.eAdditionalLicensingOptionsPage)
      { }


      /// <summary>
      /// обработка события "полистать"
      /// </summary>
      public override EPageTypes Flip(object commandParameter)
      {
        if (!(commandParameter is EFlipCause)) throw new ArgumentException();

        EPageTypes pageTypeFlipTo = PageType;
        // The initial value is overwritten, so this page only ever leads back to the application
        // page.
        pageTypeFlipTo = EPageTypes.eApplicationSelectPage;
        return pageTypeFlipTo;
      }
    }       //обработка событий листания с страницы инструментов лицензирования

    class FAdditionalAutoprotectionOptionsPage : FPage
    {
      public FAdditionalAutoprotectionOptionsPage(FlipCommandEngine flipEngine)
        : base(flipEngine, EPageTypes.eAdditionalAutoprotectionOptionsPage)
      { }


      /// <summary>
      /// обработка события "полистать"
      /// </summary>
      public override EPageTypes Flip(object commandParameter)
      {
        if (!(commandParameter is EFlipCause)) throw new ArgumentException();

        EPageTypes pageTypeFlipTo = PageType;
        // As with the licensing options page, every valid cause returns to the application page.
        pageTypeFlipTo = EPageTypes.eApplicationSelectPage;
        return pageTypeFlipTo;
      }
    }       //обработка событий листания с страницы инструментов защиты

    class FFinalPage : FPage
    {
      public FFinalPage(FlipCommandEngine flipEngine)
        : base(flipEngine, EPageTypes.eFinalPage)
      { }
      public override EPageTypes Flip(object commandParameter)
      {
        if (!(commandParameter is EFlipCause)) throw new ArgumentException();

        EPageTypes pageTypeFlipTo = PageType;

        // Causes not listed keep the wizard on the final page.
        switch ((EFlipCause)commandParameter)
        {
          //обработка события, что нужно закрыть программу
          case EFlipCause.eFlipNext:
            {
              // The main window is closed and this page's own type is returned, so no flip
              // happens.
              Application.Current.MainWindow.Close();
              break;
            }
          //обработка события, что нужно перелистнуть проект обратно
          case EFlipCause.eFlipBack:
            {
              // Back restarts at the start page rather than the page shown before.
              pageTypeFlipTo = EPageTypes.eStartPage;
              break;
            }
          case EFlipCause.eFlipSendNumberAnswer:
            {
              pageTypeFlipTo = EPageTypes.eAnswerSendWaySelectPage;
              break;
            }
        }

        return pageTypeFlipTo;
      }
    }          //обработка событий листания с финальной страницы

    class FAnswerSendWaySelectPage : FPage
    {
      public FAnswerSendWaySelectPage(FlipCommandEngine flipEngine)
        : base(flipEngine, EPageTypes.eAnswerSendWaySelectPage)
      { }

      /// <summary>
      /// обработка события листания со страницы выбора способа отправки
      /// </summary>
      public override EPageTypes Flip(object commandParameter)
      {
        if (!(commandParameter is EFlipCause)) throw new ArgumentException();

        EPageTypes pageTypeFlipTo = PageType;

        // Next leads to the response-waiting page only when the first dongle model does not pass
        // SPUsed; back, and next for an SPUsed model, return to the final page.
        if ((EFlipCause.eFlipNext == (EFlipCause)commandParameter) && !EDongleModelHelper.SPUsed(_flipEngine._licenseProject.Project.ProjectType.FirstDongleModel))
        {
          pageTypeFlipTo = EPageTypes.eResponseWaitingPage;
        }
        else
        {          //при выборе режима "физический ключ" пока, будем листать на финальную страницу
          pageTypeFlipTo = EPageTypes.eFinalPage;
        }

        return pageTypeFlipTo;
      }
    }      //обработка события листания со страницы выбора типа ответного письма

    class FResponseWaitingPage : FPage
    {
      public FResponseWaitingPage(FlipCommandEngine flipEngine)
        : base(flipEngine, EPageTypes.eResponseWaitingPage)
      { }

      /// <summary>
      /// обработка события листания с страницы ожидания ответа
      /// </summary>
      public override EPageTypes Flip(object commandParameter)
      {
        if (!(commandParameter is EFlipCause)) throw new ArgumentException();

        EPageTypes pageTypeFlipTo = PageType;

        // Both branches give the final page, so any valid cause leaves the waiting page for the
        // final page.
        if (EFlipCause.eFlipNext == (EFlipCause)commandParameter)
        {
          pageTypeFlipTo = EPageTypes.eFinalPage;
        }       //заглушка, пока невозможно совершить нажатий на кнопку "получить ответный файл"
        else
        {
          pageTypeFlipTo = EPageTypes.eFinalPage;
        }

        return pageTypeFlipTo;
      }
    }


    #endregion
  }
}
