using System;
using System.Collections.ObjectModel;
using System.Linq;
using LicenseWizard.Model.Option;
using System.Collections.Generic;
using LicenseWizard.Properties;
using LicenseWizard.Model.Engine;
using System.Text;
using System.IO;

namespace LicenseWizard.Model
{
	/// <summary>
	/// —одержит информацию лицензии.
	/// </summary>
	public class License : ProtectedModule
	{
		/// <summary>
		/// —писок подключенных к лицензии модулей.
		/// </summary>
		private ObservableCollection<ProtectedModule> _childModules = new ObservableCollection<ProtectedModule>();

		/// <summary>
		/// “екущий проект ObfuscatorProtectFramework.
		/// </summary>
		private readonly LicenseProject _project = Singleton<LicenseWizardModel>.Instance.Project;

		/// <summary>
		/// ќпции лицензии.
		/// </summary>
		public License(string fileRoute, bool X86Platform, bool PEFormat, bool signedAssembly, Dongle firstDongle, Dongle secondDongle)
			: base(fileRoute, X86Platform, PEFormat, signedAssembly)
		{
			// Builds a license with default option objects, most of which receive this license as
			// their owner. The UI, US, UV, UM and UN options are seeded from the first dongle's
			// ID, serial, version, mask and application number, so firstDongle must not be null.
			ThisLicenseIsActive = true;

			// Each dongle goes only into its own algorithm option; the second dongle is not read
			// anywhere else in this constructor.
			OptionFirstAlgorithm = new AlgorithmOption(firstDongle);
			OptionSecondAlgorithm = new AlgorithmOption(secondDongle); 
	
			OptionDCA						= new DCAOption(this);
			OptionTime 						= new TimeOption(this);     
			OptionLicenseCounter 			= new LicenseCounterOption(this);
			OptionLicenseTime				= new LicenseTimeOption(this);    
			OptionLicenseURL                = new LicenseURL(this);     
			OptionCEN 						= new CENOption(this);              
			OptionIDEN 						= new IDENOption(this);             
			OptionV 						= new VOption(this);                
			OptionNOS 						= new NOSOption(this);              
			OptionPACK 						= new PACKOption(this);
            OptionCPA                       = new CPAOption(this);              
            OptionILS                       = new ImplicitLinkingSupportOption(this);                    
			OptionATR 						= new ATROption(this);              
			OptionPIW 						= new PIWOption(this);              
			OptionPRC 						= new PRCOption(this);              
            OptionUI                        = new UIOption(firstDongle.DongleNumericID);
            OptionUS                        = new USOption(firstDongle.DongleSerial.Serial);
            OptionUV                        = new UVOption(firstDongle.DongleVersion.Version);
			OptionUM                        = new UMOption(firstDongle.DongleMask.Mask);
			OptionUN 						= new UNOption(firstDongle.ApplicationNumber.ApplicationNumber);                
			OptionExitDelay 				= new ExitDelayOption(this);        
			OptionSplash 					= new SplashOption(this);           
			OptionSign 						= new SIGNOption(this);             
			OptionGeneralLicense 			= new GeneralLicenseOption(this);   
			// New licenses start in the eWorkstations login mode.
			OptionLoginMode 				= new LoginModeOption(this, ELoginMode.eWorkstations);    
			OptionMN 						= new MNOption(this);               
			OptionPER 						= new PEROption(this);              
			OptionCFP 						= new CFPOption(this);
			OptionExcept					= new ExceptOption(this);           
	        // These five options are built without a reference to the license.
	        OptionFileDotNetMap             = new FileDotNetMapOption();        
	        OptionRC                        = new RCOption();
	        OptionUseNetAsLocal             = new UseNetAsLocalOption();       
	        OptionRCS                       = new RCSOption();                  
	        OptionSPActivate                = new SPActivateOption();
		}
		/// <summary>
		/// Clones an existing license for another file path, keeping its platform, PE format and
		/// signing flags. Most options are rebuilt from the old option's values with this license
		/// passed as owner, so the new options refer to the new license rather than the old one.
		/// </summary>
		public License(License old, string fileRoute):base(fileRoute,old.X86Platform,old.PEFormat,old.AssemblySigned)
		{
			ThisLicenseIsActive = true;
            // The algorithm options are assigned, not rebuilt, so both licenses hold the same
            // AlgorithmOption objects and a change made through one license is seen by the other.
            OptionFirstAlgorithm = old.OptionFirstAlgorithm;
            OptionSecondAlgorithm = old.OptionSecondAlgorithm;

            // The object initializer copies AlgNum and AlgQuestionSize, which this constructor
            // overload does not take.
            OptionDCA = new DCAOption( old.OptionDCA.Used, this, old.OptionDCA.Count, old.OptionDCA.AlgDeterminant ) 
                        {AlgNum= old.OptionDCA.AlgNum, 
                        AlgQuestionSize = old.OptionDCA.AlgQuestionSize};
            OptionTime = new TimeOption( old.OptionTime.Used, this, old.OptionTime.BirthByDate, 
                    old.OptionTime.DeathByDate, old.OptionTime.BirthDate, old.OptionTime.DeathDate, 
                    old.OptionTime.Years, old.OptionTime.Monthes, old.OptionTime.Days);
            OptionLicenseCounter = new LicenseCounterOption(old.OptionLicenseCounter.Used,this, old.OptionLicenseCounter.Counter);
            OptionLicenseTime = new LicenseTimeOption(old.OptionLicenseTime.Used, this, old.OptionLicenseTime.Days);    
            OptionLicenseURL = new LicenseURL(old.OptionLicenseURL.Used, this, old.OptionLicenseURL.URL);          
            OptionCEN = new CENOption(old.OptionCEN.Used, this);                
            OptionIDEN = new IDENOption(old.OptionIDEN.Used, this);               
            OptionV = new VOption(old.OptionV.Used, this);                  
            OptionNOS 						= new NOSOption(old.OptionNOS.Used, this);              
			OptionPACK 						= new PACKOption(old.OptionPACK.Used, this);        
            OptionCPA                       = new CPAOption(old.OptionCPA.Used, this); 
            OptionILS                       = new ImplicitLinkingSupportOption(old.OptionILS.Used, this);
            // The ATR option is rebuilt from its count alone.
            OptionATR 						= new ATROption(this, old.OptionATR.ATRCount);  
            OptionPIW 						= new PIWOption(old.OptionPIW.Used, this, old.OptionPIW.SelectAutomatic, old.OptionPIW.Percent, 
                                                            old.OptionPIW.Count, old.OptionPIW.PIWRoute, false);
            OptionPRC 						= new PRCOption(old.OptionPRC.Used, this, old.OptionPRC.SelectAutomatic, old.OptionPRC.Percent, 
                                                            old.OptionPRC.PRCRoute, false);
            OptionUI = new UIOption(old.OptionUI.Used, old.OptionUI.ID);
            OptionUS = new USOption(old.OptionUS.Used, old.OptionUS.Serial);
            OptionUV = new UVOption(old.OptionUV.Used, old.OptionUV.Version);
			// UM receives its Used flag through an initializer after the mask is passed in.
			OptionUM 						= new UMOption(old.OptionUM.Mask ) { Used = old.OptionUM.Used };
            OptionUN 						= new UNOption(old.OptionUN.Used, old.OptionUN.ApplicationNumber);
            OptionExitDelay = new ExitDelayOption(old.OptionExitDelay.Used, this, old.OptionExitDelay.Delay, false);  
            OptionSplash = new SplashOption(old.OptionSplash.Used, this, old.OptionSplash.ImageRoute);            
            // The sign option is built from the whole old sign option rather than from separate
            // values.
            OptionSign = new SIGNOption(old.OptionSign, this);
            OptionGeneralLicense = new GeneralLicenseOption(old.OptionGeneralLicense.Used, this);    
			OptionLoginMode 				= new LoginModeOption(this, old.OptionLoginMode.Mode);    
			OptionMN 						= new MNOption(old.OptionMN.Used, this, old.OptionMN.ModuleNumber, old.OptionMN.ModuleValue);                
			OptionPER 						= new PEROption(old.OptionPER.Used, this, old.OptionPER.Percent);               
			OptionCFP 						= new CFPOption(old.OptionCFP.Used, this, old.OptionCFP.CFPRoute);     
			OptionExcept					= new ExceptOption(old.OptionExcept.Used, this);            
	        OptionFileDotNetMap             = new FileDotNetMapOption(old.OptionFileDotNetMap.Used,old.OptionFileDotNetMap.Route);
	        OptionRC                        = new RCOption(old.OptionRC.Used, old.OptionRC.AbsenceMessagesCount); 
	        OptionUseNetAsLocal             = new UseNetAsLocalOption(){ Used = old.OptionUseNetAsLocal.Used }; 
            OptionRCS                       = new RCSOption(old.OptionRCS.Used, old.OptionRCS.Mode, old.OptionRCS.ConfigPath); 
            OptionSPActivate                = new SPActivateOption(old.OptionSPActivate.Used, old.OptionSPActivate.TemplateFileName, this, old.OptionSPActivate.Trial);
		    // The child module collection is shared, not copied: adding, removing or replacing a
		    // dependent module on either license changes the list seen by both.
		    _childModules = old._childModules;
		}

        public bool CodeProtectionDisabled
        {
            get
            {
                // True only for a non-PE module whose PER option is off; PEFormat false with PER
                // unused gives true, while a PE module gives false whatever PER is set to.
                return !PEFormat && !OptionPER.Used;
            }
        }

        /// <summary>
		/// —писок зависимых модулей.
		/// </summary>
		public ReadOnlyObservableCollection<ProtectedModule> ChildModules
		{ 
			get
			{   
				// Each call wraps the live collection in a new read-only view, so later changes
				// show through it, while callers must go through the add, remove and replace
				// methods to change the list.
				return new ReadOnlyObservableCollection<ProtectedModule>(this._childModules);
			}
		}

        public void AddDependentModule(ProtectedModule module)
        {
			this._childModules.Add(module);
        }
		
		public void RemoveDependentModule(ProtectedModule module)
		{
			// If the module is not in the list, Remove does nothing, but the group loop below
			// still runs.
			this._childModules.Remove(module);
			
			// Groups come from the singleton's current project rather than the _project captured
			// at construction. They are matched by the module's Route, and the assembly is deleted
			// from every group listing that path, not just the first.
			foreach (ObfuscationGroup obfuscationGroup in Singleton<LicenseWizardModel>.Instance.Project.ObfuscationGroups.Where(og => og.Present(module.Route)))
			{
				obfuscationGroup.DeleteAssembly(module);
			}
		}
		
		public void ReplaceDependentModule(ProtectedModule oldModule, ProtectedModule newModule)
		{
			// Inserting before removing keeps the new module in the old one's position: with [A,
			// B, C] and B replaced by X, IndexOf gives 1, Insert yields [A, X, B, C] and Remove
			// leaves [A, X, C]. If oldModule is absent, IndexOf returns -1 and Insert throws
			// ArgumentOutOfRangeException before anything changes.
			_childModules.Insert(_childModules.IndexOf(oldModule), newModule);
			_childModules.Remove(oldModule);

		    if (!newModule.PEFormat)
            {
                foreach(var og in Singleton<LicenseWizardModel>.Instance.Project.ObfuscationGroups.Where(og => og.Present(oldModule.Route)))
                {
                    og.DeleteAssembly(oldModule);
                    og.AddAssembly(newModule);
                }
            }
		}

		/// <summary>
		/// АлгоритмА
		/// </summary>
		public AlgorithmOption OptionFirstAlgorithm { get; set; }

		/// <summary>
		/// АлгоритмБ
		/// </summary>
		public AlgorithmOption OptionSecondAlgorithm { get; set; }
		
		/// <summary>
		/// DCA - динамический алгоритм
		/// </summary>
		public DCAOption OptionDCA { get; set; }
		
		/// <summary>
		/// Time. - ограничение по времени
		/// </summary>
		public TimeOption OptionTime { get; set; }

        /// <summary>
        /// Credit. - сетевой счетчик
        /// </summary>
        public LicenseCounterOption OptionLicenseCounter { get; set; }

        /// <summary>
        /// CreditTime. - срок действия сетевого счетчика
        /// </summary>
        public LicenseTimeOption OptionLicenseTime { get; set; }
        
		/// <summary>
		/// ELU - адрес записи ключей
		/// </summary>
		public LicenseURL OptionLicenseURL { get; set; }

		/// <summary>
		/// CEN - аппаратное шифрование
		/// </summary>
		public CENOption OptionCEN { get; set; }
		
		/// <summary>
		/// IDEN - идентификация разных приложений
		/// </summary>
		public IDENOption OptionIDEN { get; set; }
		
		/// <summary>
		/// V - хранение параметров на ключе
		/// </summary>
		public VOption OptionV { get; set; }
		
		/// <summary>
		/// NOS - нет проверок объема памяти
		/// </summary>
		public NOSOption OptionNOS { get; set; }
		
		/// <summary>
		/// PACK - сжатие
		/// </summary>
		public PACKOption OptionPACK { get; set; }
        
        /// <summary>
        /// CPA - на машине нет процессора из списка 
        /// </summary>
        public CPAOption OptionCPA { get; set; }

        /// <summary>
        /// Неявное подключение
        /// </summary>
        public ImplicitLinkingSupportOption OptionILS { get; set; }

		/// <summary>
		/// ATR - анти..
		/// </summary>
		public ATROption OptionATR { get; set; }
		
		/// <summary>
		/// PIW - инсталляция DLL
		/// </summary>
		public PIWOption OptionPIW { get; set; }
		
		/// <summary>
		/// PRC - DLL с программой ключа
		/// </summary>
		public PRCOption OptionPRC { get; set; }
		
		/// <summary>
		/// UI - пользовательские ID
		/// </summary>
		public UIOption OptionUI { get; set; }
		
		/// <summary>
		/// US - пользовательская серия
		/// </summary>
		public USOption OptionUS { get; set; }

		/// <summary>
		/// UV - пользовательская версия
		/// </summary>
		public UVOption OptionUV { get; set; }
		
		/// <summary>
		/// UM - пользовательские биты
		/// </summary>
		public UMOption OptionUM { get; set; }
		
		/// <summary>
		/// UN - пользовательский номер приложения
		/// </summary>
		public UNOption OptionUN { get; set; }
		
		/// <summary>
		/// $E - экзит на указанный период
		/// </summary>
		public ExitDelayOption OptionExitDelay { get; set; }
		
		/// <summary>
		/// $S - пересылка сплеш-кедра
		/// </summary>
		public SplashOption OptionSplash { get; set; }
		
        public SIGNOption OptionSign { get; set; }

		/// <summary>
		/// $L - режим login
		/// </summary>
		public LoginModeOption OptionLoginMode { get; set; }
		
		/// <summary>
		/// MN - модульный номер
		/// </summary>
		public MNOption OptionMN { get; set; }
		
		/// <summary>
		/// PER - шифрование программы
		/// </summary>
		public PEROption OptionPER { get; set; }

		/// <summary>
		/// CFP - преобразование формата файлов
		/// </summary>
		public CFPOption OptionCFP { get; set; }
		
		public GeneralLicenseOption OptionGeneralLicense { get; set; }
		
		/// <summary>
		/// EX - Список исключений
		/// </summary>
		public ExceptOption OptionExcept { get; set; }

        public FileDotNetMapOption OptionFileDotNetMap { get; set; }

        /// <summary>
        /// Both constructors set this to true.
        /// </summary>
        public bool ThisLicenseIsActive { get; set; }

        public RCOption OptionRC { get; set; }
		
		public UseNetAsLocalOption OptionUseNetAsLocal { get; set; }
		
		public RCSOption OptionRCS { get; set; }
		
		public SPActivateOption OptionSPActivate { get; set; }
        
        IEnumerable<IOption> NativeOptions
        {
            get
            {

                // A new list is built on every read, including a fresh DongleBindingOption that
                // pairs the first algorithm with the sign option, so it always reflects the
                // current option objects. Order matters because GetCommandLine joins entries in
                // this order: BinRoutes.MsgFile first, then the output option built from the
                // project route, and the module's own quoted path last.
                var options = new List<IOption>
                {
                    BinRoutes.MsgFile, new DongleBindingOption(OptionFirstAlgorithm, OptionSign), OptionSecondAlgorithm, 
                    OptionCEN, OptionIDEN, OptionV, OptionNOS, OptionPACK,OptionCPA,OptionILS, OptionATR, OptionPIW, OptionPRC, OptionUI, OptionUS, OptionUV,OptionUM,
                    OptionUN, OptionExitDelay, OptionSplash, OptionLoginMode, OptionMN, OptionRC, OptionDCA, OptionLicenseCounter, OptionLicenseTime, OptionLicenseURL, OptionUseNetAsLocal, OptionRCS, OptionSPActivate,
                    new OUTOption(this._project.ProjectRoute), new ProtectedModule(Route, X86Platform, PEFormat, AssemblySigned)
                };

                return options;
            }
        }

        IEnumerable<IOption> DotNetOptions
        {
            get
            {
                
                // Compared with the native list, this one leaves out options such as CEN, PACK and
                // PIW and adds PER, OptionFileDotNetMap, CFP, Except and fresh InitOption and
                // QOption entries. It still ends with the output option and the module path.
                var options = new List<IOption>
                {
                    BinRoutes.MsgFile, new DongleBindingOption(OptionFirstAlgorithm, OptionSign), OptionSecondAlgorithm, OptionATR, OptionPER,
                    OptionUI, OptionUS, OptionUV, OptionUM, OptionUN, OptionFileDotNetMap, OptionCFP, OptionExcept, OptionLoginMode, OptionMN, OptionRC, OptionDCA, OptionLicenseCounter,
                    OptionLicenseTime, OptionLicenseURL, OptionUseNetAsLocal, OptionRCS, OptionSPActivate, new InitOption(), new QOption(), new OUTOption(this._project.ProjectRoute), new ProtectedModule(Route, X86Platform, PEFormat, AssemblySigned)
                }; 

                return options;
            }
        }

        public string GetCommandLine(bool createCommandLineFile = true)
        {
            // PEFormat alone decides which option list is used.
            IEnumerable<IOption> options = (PEFormat) ? NativeOptions : DotNetOptions;

        	// Concatenation starts from an empty string, so each option supplies its own
        	// separators; the ProtectedModule entry, for instance, adds a leading space and the
        	// quoted path, giving  "C:\app\a.exe" for that route.
        	string allOptions = options.Aggregate(string.Empty, (current, option) => current + option.GetCommandLine());

            if (createCommandLineFile)
            {
                // The file content is prefixed with the command line of the tool matching the
                // module format, Nvkey32 for PE modules and CodeProtect otherwise; the returned
                // string never carries this prefix.
                string commandLineFileContent = (PEFormat ? BinRoutes.Nvkey32.GetCommandLine() : BinRoutes.CodeProtect.GetCommandLine()) + allOptions;
                // PE modules get a BAT file and others a PRT file, both located from the project
                // route and the module route.
                string commandLineFile = (PEFormat) ? new FileCommandLineBAT(this._project.ProjectRoute, this.Route).Route : new FileCommandLinePRT(this._project.ProjectRoute, this.Route).Route;
                
                Encoding unicode = Encoding.Unicode;
                Encoding chcp866Encoding = Encoding.GetEncoding(866);

	            // The writer opens in overwrite mode, so an existing command-line file is
	            // replaced.
	            var sw = new StreamWriter(commandLineFile, false, chcp866Encoding);
                var inputBytes = unicode.GetBytes(commandLineFileContent);
                // The text is converted from UTF-16 to code page 866 and back before writing, so
                // characters that code page cannot hold are already replaced here rather than when
                // the writer encodes them.
                var outputBytes = Encoding.Convert(unicode, chcp866Encoding, inputBytes);
                sw.WriteLine(chcp866Encoding.GetString(outputBytes));
                sw.Close();
            }
	        // Only the joined options are returned, whether or not a file was written.
	        return allOptions;
        }


        IEnumerable<IOption> ObfuscatorOptions
        {
            get
            {
                // Holds no BinRoutes.MsgFile, output option or module path, so its string carries
                // only licensing and dongle settings; it too is rebuilt on every read.
                var options = new List<IOption>
                {
                    OptionATR, new DongleBindingOption(OptionFirstAlgorithm, OptionSign), OptionSecondAlgorithm, OptionUI, OptionUS, OptionUV, OptionUM, OptionUN,
                    OptionMN,OptionRC,OptionLoginMode, OptionLicenseCounter, OptionLicenseTime, OptionLicenseURL
                };

                return options;
            }
        }

        public string GetObfuscatorCommandLine()
        {
            return ObfuscatorOptions.Aggregate(string.Empty, (current, option) => current + option.GetCommandLine());
        }
	}
}
