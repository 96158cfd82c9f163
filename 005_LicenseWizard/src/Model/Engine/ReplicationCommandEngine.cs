/*
 * Writes the project's mask file to every suitable dongle that is plugged in, one dongle at a
 * time, building on the base dongle search engine. PluggingEvent entries track each found dongle
 * and WritingEvent entries track each write started. Refresh keeps the plugging list in step with
 * the found dongles. WriteAll swaps the shared thread engine from search to write, starts one
 * asynchronous write and returns. The completion handler records the result and calls WriteAll
 * again until no dongle waits. Then the write engine's handlers are removed and searching is
 * restored. Both lists persist between calls and are emptied only by Reinitialize.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using LicenseWizard.Properties;
using System.Windows.Input;
using System.ComponentModel;
using LicenseWizard.Model.Engine.Threading;
using LicenseWizard.Model.Option;
using System.IO;

namespace LicenseWizard.Model.Engine
{
    internal class ReplicationCommandEngine : DongleSearchCommandEngine
    {
        private FileMask _mask;


        public ICommand WriteAllCommand
        {
            get
            {
                // The command is disabled while the project reports a process running, so a second
                // pass cannot start over one in progress.
                return new RelayCommand<object>(WriteAll, (o) => !_licenseProject.ProcessActive);
            }
        }

        private void WriteAll(object obj)
        {
            // Clearing both lists first means every found dongle is treated as not yet written in
            // the new pass.
            Reinitialize();
            SearchCommand.Execute(obj);
        }

        private List<PluggingEvent> _pEvents = new List<PluggingEvent>();

        private List<WritingEvent> _wEvents = new List<WritingEvent>();

        public ReplicationCommandEngine(LicenseWizardModel wizardModel)
            : base(wizardModel)
        {
        }

        /// <summary>
        /// A dongle already written gets eWritten. Otherwise it gets eProcess when its model
        /// matches the project's first dongle and eWarning when it does not, and only eProcess
        /// dongles are written.
        /// </summary>
        public void Refresh()
        {
            foreach (Dongle dongle in _licenseProject.FoundDongles.Dongles)
            {
                if (_pEvents.FindAll(delegate(PluggingEvent ev) { return ev.ID == dongle.DongleNumericID; }).Count == 0)
                {
                    if (_wEvents.FindAll(delegate(WritingEvent ev) { return ev.ID == dongle.DongleNumericID; }).Count == 0)
                    {
                        _pEvents.Add(new PluggingEvent(dongle, (_licenseProject.Project.FirstDongle.DongleModelType == dongle.DongleModelType) ? PluggingEvent.EPluggingEventState.eProcess : PluggingEvent.EPluggingEventState.eWarning));
                    }
                    else
                    {
                        _pEvents.Add(new PluggingEvent(dongle, PluggingEvent.EPluggingEventState.eWritten));
                    }
                }
            }

            // Drops plugging entries whose dongle is no longer found. Writing entries are kept, so
            // a written dongle that is unplugged and plugged back shows as eWritten.
            _pEvents = _pEvents.FindAll(delegate(PluggingEvent ev) { return (_licenseProject.FoundDongles.Dongles.FindAll(delegate(Dongle d) { return ev.ID == d.DongleNumericID; }).Count != 0); });
        }

        public void Reinitialize()
        {
            _pEvents.Clear();
            _wEvents.Clear();
        }

        protected void CreateDongleWriteEngine()
        {
            // The handlers are attached only once: if the shared engine is already a write engine,
            // subscribing again would run each callback twice.
            if (_licenseProject._threadEngine is GrdUtilOperationThreadEngine)
            {
                return;
            }

            _licenseProject._threadEngine = new GrdUtilOperationThreadEngine();
            (_licenseProject._threadEngine as GrdUtilOperationThreadEngine).CompletedEvent += new AsyncCompletedEventHandler(_engine_CompletedEvent);
            (_licenseProject._threadEngine as GrdUtilOperationThreadEngine).DoWorkEvent += new DoWorkEventHandler(_engine_DoWorkEvent);
            (_licenseProject._threadEngine as GrdUtilOperationThreadEngine).ProgressChangedEvent += new ProgressChangedEventHandler(_engine_ProgressChangedEvent);
        }

        /// <summary>
        /// Removing a new delegate with the same target and method detaches the handler added
        /// earlier. The engine object itself stays in _threadEngine until CreateDongleSearchEngine
        /// replaces it.
        /// </summary>
        protected void DestroyDongleWriteEngine()
        {
            (_licenseProject._threadEngine as GrdUtilOperationThreadEngine).CompletedEvent -= new AsyncCompletedEventHandler(_engine_CompletedEvent);
            (_licenseProject._threadEngine as GrdUtilOperationThreadEngine).DoWorkEvent -= new DoWorkEventHandler(_engine_DoWorkEvent);
            (_licenseProject._threadEngine as GrdUtilOperationThreadEngine).ProgressChangedEvent -= new ProgressChangedEventHandler(_engine_ProgressChangedEvent);
        }

        /// <summary>
        /// _mask is the file made for the latest write. It is deleted unless the project's first
        /// dongle model uses SP and an SP dongle is to be created.
        /// </summary>
        public void DestroyMaskFile()
        {
            if (_mask != null)
            {
                if (!(EDongleModelHelper.SPUsed(_licenseProject.Project.ProjectType.FirstDongleModel) && _licenseProject.Project.ProjectType.CreateSPDongle))
                {
                    File.Delete(_mask.Route);
                }
            }
        }

        public override void _engine_CompletedEvent(object sender, AsyncCompletedEventArgs args)
        {
            // A registered callback belongs to the base search flow. Otherwise the user state is
            // the GrdUtilParams from WriteAll, and its dongle ID finds the entries to update.
            if (this.IsRegistered())
            {
                base._engine_CompletedEvent(this, args);
            }
            else
            {
                GrdUtilParams prm = args.UserState as GrdUtilParams;
                _wEvents.Find(delegate(WritingEvent ev) { return ev.ID == prm.Dongle.DongleNumericID; }).State = (args.Error == null) ? WritingEvent.EWritingEventState.eSuccess : WritingEvent.EWritingEventState.eError;
                _pEvents.Find(delegate(PluggingEvent ev) { return ev.ID == prm.Dongle.DongleNumericID; }).State = PluggingEvent.EPluggingEventState.eWritten;
                CompletedEventCaller(this, args);
            }

            // Called after either branch, this drives the chain: it starts the next pending write
            // or, if none remains, restores the search engine.
            WriteAll();
        }

        public override void _engine_DoWorkEvent(object sender, DoWorkEventArgs args)
        {
            DoWorkEventCaller();
        }

        public override void _engine_ProgressChangedEvent(object sender, ProgressChangedEventArgs args)
        {
            // Write progress is not forwarded. WriteAll reports its own progress instead.
            if (this.IsRegistered())
            {
                base._engine_ProgressChangedEvent(sender, args);
            }
        }


        public void WriteAll()
        {
            DestroyDongleSearchEngine();
            CreateDongleWriteEngine();

            foreach (PluggingEvent pev in _pEvents)
            {
                // A dongle is chosen only if it is in the eProcess state and no write has been
                // started for it, so each dongle is written at most once per pass.
                if (pev.State == PluggingEvent.EPluggingEventState.eProcess)
                {
                    if (_wEvents.FindAll(delegate(WritingEvent wev) { return wev.ID == pev.ID; }).Count == 0)
                    {

                        Dongle dongle = _licenseProject.FoundDongles.Dongles.Find(delegate(Dongle d) { return d.DongleNumericID == pev.ID; });
                        // A new mask file is created from the project route for each dongle, and
                        // _mask is replaced each time.
                        _mask = new FileMask(_licenseProject.Project.ProjectRoute);
                        _wEvents.Add(new WritingEvent(dongle, WritingEvent.EWritingEventState.eWriting));
                        GrdUtilParams arg = new GrdUtilParams(dongle, _mask.Route, _mask.Name, "", "");
                        (_licenseProject._threadEngine as GrdUtilOperationThreadEngine).PerformAsync(arg);
                        // Each started write covers a fifth of the remaining distance to the
                        // maximum: with a maximum of 100 and a start of 0 this gives 20, then 36,
                        // so the bar never reaches the maximum while writes remain.
                        _progressPercent += (_maxPercent - _progressPercent) / 5;
                        this.ProgressChangedEventCaller();
                        // Returning right after one PerformAsync keeps a single write in flight;
                        // the completion handler starts the next.
                        return;
                    }
                }
            }
            // Reached only when no dongle waits, so progress resets and searching resumes.
            _progressPercent = 0;
            this.ProgressChangedEventCaller();

            DestroyDongleWriteEngine();
            CreateDongleSearchEngine();
        }

        public ObservableCollection<PluggingEvent> PluggingEvents
        {
            get
            {
                // Reading this property runs Refresh first, so it changes the stored list as well.
                // It returns a new collection over the same event objects.
                Refresh();
                return new ObservableCollection<PluggingEvent>(_pEvents);
            }
        }

        public ObservableCollection<WritingEvent> WritingEvents
        {
            get
            {
                return new ObservableCollection<WritingEvent>(_wEvents);
            }
        }
    }
}
