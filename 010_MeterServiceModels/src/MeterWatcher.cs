/*
 * Base view model that tracks a register's gross and delivery totals from meter reading events and
 * can ask the meter service for fresh readings. The constructor subscribes to
 * MeterReadingChangedEvent and Dispose removes that subscription. Each event copies the totals in,
 * and a change of DeliveryTotal runs the overridable ValidateDeliveredTotal. GetDeliveryInfo
 * requests the current reading of registerNumber, either once or, while shouldWatchMeter is set,
 * repeatedly about every 500 ms. The awaited result is not read; the totals change only through
 * the event handler.
 */
using MeterService.Models.Events;
using Prism.Events;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using obbeRa.ViewModels;
using MeterService.Models.Exceptions;

namespace MeterService.Models
{
    public abstract class MeterWatcher : ViewModelBase
    {
        /// <summary>
        /// When true, GetDeliveryInfo keeps rescheduling itself; once cleared, the next scheduled
        /// call takes the one-shot branch and the loop ends.
        /// </summary>
        protected bool shouldWatchMeter;

        /// <summary>
        /// Static, so one flag is shared by every MeterWatcher, and constructing any instance
        /// resets it to false.
        /// </summary>
        protected static bool _waitingForDeliveryInfoUpdate;

        /// <summary>
        /// Event Aggregator object provided from the global container 
        /// </summary>
        protected readonly IEventAggregator eventAggregator;

        /// <summary>
        /// Backing fields for the bound properties; derived classes that write them directly bypass
        /// change notification.
        /// </summary>
        protected byte registerNumber;
        protected decimal grossTotal;
        protected decimal deliveryTotal;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="eventAggregator"></param>
        /// <param name="meterService"></param>
        protected MeterWatcher(IEventAggregator eventAggregator, IMeterService meterService)
        {
            this.eventAggregator = eventAggregator;
            MeterService = meterService;
            _waitingForDeliveryInfoUpdate = false;

            // Pairs with the Unsubscribe in Dispose.
            this.eventAggregator.GetEvent<MeterReadingChangedEvent>().Subscribe(HandleMeterReadingChanged);
        }

        /// <summary>
        /// The event's RegisterNumber is not checked, so a reading for any register overwrites
        /// these totals. DeliveryTotal is assigned first and its setter fires the validation
        /// callback before GrossTotal is updated, so the validation must not rely on the new gross
        /// value.
        /// </summary>
        private void HandleMeterReadingChanged(DeviceDeliveryInfo arg)
        {
            DeliveryTotal = arg.DeliveryTotal;
            GrossTotal = arg.GrossTotal;
            _waitingForDeliveryInfoUpdate = false;
        }

        /// <summary>
        /// Each call issues one request for registerNumber. In watch mode it first waits 500 ms
        /// and, after a successful request, calls itself again on the main thread, which forms a
        /// polling loop.
        /// </summary>
        protected void GetDeliveryInfo()
        {
            if (shouldWatchMeter)
            {
                // Returning false below makes this a one-shot timer; repetition comes only from
                // the recursive call after a successful request.
                Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
                {
                    Task.Factory.StartNew(async () =>
                    {
                        // When the service is disconnected, nothing is requested and no further
                        // call is scheduled, so the loop ends.
                        if (MeterService.IsConnected)
                        {
                            // Holds a failure taken from the AggregateException handler so it can
                            // be thrown after the catch blocks.
                            MeterException meterException = null;
                            try
                            {
                                // Set before the request. HandleMeterReadingChanged clears it when
                                // the reading event arrives; a failed request clears it here.
                                _waitingForDeliveryInfoUpdate = true;
                                await MeterService.GetCurrentDeliveryInfo(registerNumber, true).ConfigureAwait(continueOnCapturedContext: false);
                            }
                            catch (AggregateException ae)
                            {
                                _waitingForDeliveryInfoUpdate = false;
                                // Every inner exception is marked as handled. A non-meter
                                // exception is wrapped, keeping only its message, and when there
                                // are several, the last one is the one thrown.
                                ae.Handle(exc =>
                                {
                                    if (exc is MeterException)
                                        meterException = exc as MeterException;
                                    else
                                        meterException = new MeterException(exc.Message);

                                    return true;
                                });
                            }
                            catch (MeterException)
                            {
                                _waitingForDeliveryInfoUpdate = false;
                                throw;
                            }
                            catch (Exception ex)
                            {
                                _waitingForDeliveryInfoUpdate = false;
                                // Other exceptions become a MeterException carrying only the
                                // message; the original type and stack trace are not kept.
                                throw new MeterException(ex.Message);
                            }

                            // Any failure is thrown here, before the reschedule, so an error stops
                            // the polling loop.
                            if (meterException != null)
                                throw meterException;

                            // The next round is scheduled only after this request has finished, so
                            // requests within one loop never overlap.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                GetDeliveryInfo();
                            });
                        }

                    });

                    return false;
                });
            }
            else
            {
                // One-shot branch: a single request on the thread pool, with no timer and no
                // change to _waitingForDeliveryInfoUpdate.
                Task.Run(async () =>
                {
                    if (MeterService.IsConnected)
                    {
                        MeterException meterException = null;
                        try
                        {
                            await MeterService.GetCurrentDeliveryInfo(registerNumber, false).ConfigureAwait(continueOnCapturedContext: false);
                        }
                        catch (AggregateException ae)
                        {
                            // Same folding of inner exceptions into one MeterException as in the
                            // watch branch.
                            ae.Handle(exc =>
                            {
                                if (exc is MeterException)
                                    meterException = exc as MeterException;
                                else
                                    meterException = new MeterException(exc.Message);

                                return true;
                            });
                        }
                        catch (MeterException)
                        {
                            throw;
                        }
                        catch (Exception ex)
                        {
                            throw new MeterException(ex.Message);
                        }

                        if (meterException != null)
                            throw meterException;
                    }
                });
            }
        }

        #region properties

        public IMeterService MeterService { get; protected set; }

        public byte RegisterNumber
        {
            get { return registerNumber; }
            set { SetProperty(ref registerNumber, value); }
        }

        public decimal GrossTotal
        {
            get { return grossTotal; }
            set { SetProperty(ref grossTotal, value); }
        }

        public decimal DeliveryTotal
        {
            get { return deliveryTotal; }
            // The validation runs through an async lambda, so the setter returns without waiting
            // for it to finish.
            set { SetProperty(ref deliveryTotal, value, async () => await ValidateDeliveredTotal()); }
        }

        /// <summary>
        /// Hook for derived classes; the base version does nothing and completes at once.
        /// </summary>
        public virtual Task ValidateDeliveredTotal()
        {
            return Task.CompletedTask;
        }

        #endregion            

        /// <summary>
        /// Removes only the reading subscription; shouldWatchMeter and any timer already started
        /// are left as they are.
        /// </summary>
        public override void Dispose()
        {
            eventAggregator.GetEvent<MeterReadingChangedEvent>().Unsubscribe(HandleMeterReadingChanged);
        }
    }
}
