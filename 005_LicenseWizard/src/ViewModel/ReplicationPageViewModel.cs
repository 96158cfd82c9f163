/*
 * Replication page that delegates its work to a ReplicationCommandEngine built in the constructor.
 * Commands, event collections and progress come straight from the engine, and the engine's events
 * become property-change notifications and command requeries. Enabled is false while the shared
 * model reports an active process, and it also sets the wait cursor, so every requery of the
 * navigation commands refreshes the cursor. Each of the three ways of leaving shown here first
 * calls DestroyEngine; going back also requires the project to save.
 */
using System;
using LicenseWizard.Model;
using LicenseWizard.Model.Engine;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace LicenseWizard.ViewModel
{
    internal class ReplicationPageViewModel : PageViewModelBase
    {
        private ReplicationCommandEngine _replicationEngine;

        public ICommand WriteAllCommand
        {
            get { return _replicationEngine.WriteAllCommand; }
        }

        public ICommand SearchCommand
        {
            get { return _replicationEngine.SearchCommand; }
        }

        public ICommand LoadedCommand
        {
            get
            {
                // Loading is allowed only while no process is active.
                return new RelayCommand<object>(Loaded, o => !_licenseProject.ProcessActive);
            }
        }

        /// <summary>
        /// A mask is created first, then the engine's search command runs with the same argument.
        /// </summary>
        private void Loaded(object obj)
        {
            MaskEngine engine = new MaskEngine();
            engine.CreateMask(false, true, false);

            SearchCommand.Execute(obj);
        }

        public ICommand ChangeLicensingOptionsCommand
        {
            get
            {
                // The engine is torn down before the page flips with eFlipChangeLicensingOptions,
                // and the command runs only while Enabled is true.
                return new RelayCommand<object>(o => {  DestroyEngine(); FlipPage(EFlipCause.eFlipChangeLicensingOptions); }, o => Enabled);
            }
        }

        public ReplicationPageViewModel(LicenseWizardModel licenseProject, ICommand flipPageCommand)
            : base(licenseProject, flipPageCommand)
        {

            _replicationEngine = new ReplicationCommandEngine(licenseProject);

            // These subscriptions are removed again in DestroyEngine.
            _replicationEngine.ProcessCompletedEvent += new AsyncCompletedEventHandler(_replicationEngine_ProcessCompletedEvent);
            _replicationEngine.DoWorkEvent += new DoWorkEventHandler(_replicationEngine_DoWorkEvent);
            _replicationEngine.ProgressChangedEvent += new ProgressChangedEventHandler(_replicationEngine_ProgressChangedEvent);
           
        }


        #region PrivateReplicationMethods
        /// <summary>
        /// On completion all three bound properties are announced again and commands are requeried,
        /// which re-evaluates Enabled and resets the cursor.
        /// </summary>
        void _replicationEngine_ProcessCompletedEvent(object sender, AsyncCompletedEventArgs args)
        {
           
            OnPropertyChanged("ProgressPercent");
            OnPropertyChanged("PluggingEvents");
            OnPropertyChanged("WritingEvents");
            
            CommandManager.InvalidateRequerySuggested();
        }
        void _replicationEngine_DoWorkEvent(object sender, DoWorkEventArgs args)
        {
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Progress updates refresh only the writing list and the percentage; PluggingEvents is
        /// announced again only on completion.
        /// </summary>
        void _replicationEngine_ProgressChangedEvent(object sender, ProgressChangedEventArgs args)
        {
            OnPropertyChanged("WritingEvents");
            OnPropertyChanged("ProgressPercent");
        }

        
        protected override void FlipNext(object obj)
        {
            DestroyEngine();
            base.FlipNext(obj);
        }

        protected override void FlipBack(object obj)
        {

            // If saving fails, the page stays put and the engine is kept alive.
            if (!SaveProjectEngine.SaveProject(_licenseProject.Project, true))
            {
                return;
            }

            DestroyEngine();
            base.FlipBack(obj);
        }

        protected override bool CanFlipNext(object obj)
        {
            return Enabled;
        }

        protected override bool CanFlipBack(object obj)
        {
            return Enabled;
        }


        /// <summary>
        /// Unsubscribes all three handlers, then has the engine destroy its mask file and its
        /// dongle search engine.
        /// </summary>
        private void DestroyEngine()
        {
            _replicationEngine.ProcessCompletedEvent -= _replicationEngine_ProcessCompletedEvent;
            _replicationEngine.DoWorkEvent -= _replicationEngine_DoWorkEvent;
            _replicationEngine.ProgressChangedEvent -= _replicationEngine_ProgressChangedEvent;

            _replicationEngine.DestroyMaskFile();
            _replicationEngine.DestroyDongleSearchEngine();
        }

        #endregion

        


        #region Properties
        public ObservableCollection<PluggingEvent> PluggingEvents
        {
            get
            {
                return _replicationEngine.PluggingEvents;
            }
        }

        public ObservableCollection<WritingEvent> WritingEvents
        {
            get
            {
                return _replicationEngine.WritingEvents;
            }
        }

        public UInt32 ProgressPercent
        {
            get
            {
                return _replicationEngine.ProgressPercent;
            }
        }

        /// <summary>
        /// A getter with a side effect: it clears Mouse.OverrideCursor when idle and sets
        /// Cursors.Wait while a process is active. It runs whenever CanFlipNext, CanFlipBack or the
        /// ChangeLicensingOptions command is queried.
        /// </summary>
        public Boolean Enabled
        {
            get
            {
                bool enabled = !_licenseProject.ProcessActive;

                if (enabled)
                {
                    System.Windows.Input.Mouse.OverrideCursor = null;
                }
                else
                {
                    System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait;
                }

                return enabled;
            }
        }

        #endregion

    }
}
