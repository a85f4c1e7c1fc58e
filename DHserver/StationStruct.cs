/*
 * Plain mutable record for one connected station: its messaging host entity, type, name, IP text,
 * status text, last login time and operator name. The setters do no checks, so every field can be
 * null or empty. LastLoginDateTime is DateTime.MinValue until it is set.
 */
using System;

namespace DHserver
{
    public class StationStruct
    {
        private FSLib.IPMessager.Entity.Host host;

        public FSLib.IPMessager.Entity.Host Host
        {
            get { return host; }
            set { host = value; }
        }
        /// <summary>
        /// Type, name, IP and status are all free strings with no fixed set of values.
        /// </summary>
        private string station_type;

        public string StationType
        {
            get { return station_type; }
            set { station_type = value; }
        }

        private string station_name;

        public string StationName
        {
            get { return station_name; }
            set { station_name = value; }
        }
        private string station_ip;

        public string StationIP
        {
            get { return station_ip; }
            set { station_ip = value; }
        }
        private string station_status;

        public string StationStatus
        {
            get { return station_status; }
            set { station_status = value; }
        }
        private DateTime login_datetime;

        public DateTime LastLoginDateTime
        {
            get { return login_datetime; }
            set { login_datetime = value; }
        }
        private string operator_name;

        public string OperatorerName
        {
            get { return operator_name; }
            set { operator_name = value; }
        }
    }
}
