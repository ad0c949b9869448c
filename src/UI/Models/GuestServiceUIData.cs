/*
 * View model for one service of one guest, built from Service and Guest entities, that gives the
 * UI the elapsed time and the timer state. Only Time raises PropertyChanged, so the UI does not
 * see later changes to other properties.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Resto.Front.Api.ServiceTimeManagerPlugin.DAL.Entities;
using Resto.Front.Api.ServiceTimeManagerPlugin.Extensions;
using System.Windows;

namespace Resto.Front.Api.ServiceTimeManagerPlugin.UI.Models
{
    public class GuestServiceUIData : INotifyPropertyChanged
    {
        private TimeSpan _time;

        public string ServiceName { get; set; }

        public Guid GuestFrontId { get; set; }
        public Guid ProductFrontId { get; set; }

        public int GuestId { get; set; }
        public int ServiceId { get; set; }

        public bool IsRunning { get; set; }
        public bool IsStarted { get; set; }
        public TimerState State { get; set; }

        /// <summary>
        /// Delete stays available only until the first period is recorded.
        /// </summary>
        public Visibility DeleteBtnVisibility => !IsStarted ? Visibility.Visible : Visibility.Hidden;

        public TimeSpan Time
        {
            get => _time;
            set
            {
                _time = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Time)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        internal GuestServiceUIData(Service service, Guest guest)
        {
            _time = TimeSpan.Zero;
            ServiceName = service.Name;
            GuestFrontId = guest.FrontGuestId;
            ProductFrontId = service.FrontServiceId;
            // Sum of all periods, assigned through the property so that a change notification is
            // raised.
            Time = service.Periods.Sum();
            GuestId = guest.Id;
            ServiceId = service.Id;


            IsStarted = service.Periods.Count() > 0;
            // Running means the service is not stopped and the period that begins last has no End;
            // for example, periods 10:00–10:20 and 10:30–open give running.
            IsRunning = !service.IsStopped && (service.Periods.Count() > 0 && service.Periods
                .OrderBy(p => p.Begin)
                .LastOrDefault()?
                .End == null);
            // Paused covers every case that is neither running nor stopped, including a service
            // that has never started.
            State = IsRunning ? TimerState.Running : service.IsStopped ? TimerState.Stopped : TimerState.Paused;
        }
    }
}
