/*
 * Holds one register's status: its name, open state, checkpoint and gross readings, pending open
 * or close requests, preset, ticket setting and current product. Calibration is nullable and
 * starts as null, and the callback is an optional action.
 */
using System;
namespace MeterService.Models
{
    public class RegisterStatusInfo
    {
        public String Name { get; set; }
        public Boolean IsOpen { get; set; }
        public Decimal LastCheckpointReading { get; set; }
        public Decimal GrossReading { get; set; }
        public Boolean OpenRequestPending { get; set; }
        public Boolean CloseRequestPending { get; set; }
        public Decimal Preset { get; set; }
        public Byte TicketRequired { get; set; }
        public Byte? Calibration { get; set; }
        public String CurrentProduct { get; set; }
        public RegisterStatusInfo()
        {
            Calibration = null;
        }

        public Action Callback { get; set; }
    }
}
