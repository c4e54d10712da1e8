/*
 * Caches air-quality stations, their sensors, their index and their sensor readings in one
 * process-wide instance, loading them from GiosAirQuality on demand. A request by station id first
 * looks in memory. It goes to the server only when the station is not cached or its data is older
 * than the refresh interval. The server path fills the station list while it is empty and a
 * station's sensors while they are empty. It then refreshes the index and every sensor's data and
 * stamps the load time. The list and each LocalStation serve as locks, so concurrent requests do
 * not load the same data twice.
 */
using MibeFen.GiosApi.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MibeFen.GiosApi
{
    public sealed class AirQualityData
    {
        /// <summary>
        /// This is how long a loaded station counts as fresh. For example, if a station was loaded
        /// at minute 0, a request at minute 59 gets the cached copy and a request at minute 61
        /// reloads it.
        /// </summary>
        private static int AIR_Q_REFRESH_MINUTES = 60;

        private static AirQualityData m_oInstance = null;
        private static readonly object m_oPadLock = new object();

        /// <summary>
        /// Holds LocalStation objects and is also the lock for filling and searching them. It
        /// starts empty, so the first request loads it.
        /// </summary>
        private ArrayList stations = new ArrayList();

        /// <summary>
        /// The instance is created on first access, and the lock gives concurrent first callers the
        /// same instance.
        /// </summary>
        public static AirQualityData Instance
        {
            get
            {
                lock (m_oPadLock)
                {
                    if (m_oInstance == null)
                        m_oInstance = new AirQualityData();
                    return m_oInstance;
                }
            }
        }

        /// <summary>
        /// A null station result from a failed request leaves the list empty, so the next request
        /// tries again.
        /// </summary>
        private void RefreshStationsIfNeeded()
        {
            // Requests for several stations may arrive at once; only the first fills the list.
            lock (stations)
            {
                if (stations == null || stations.Count == 0)
                {
                    // .Result blocks the calling thread until the request completes.
                    var rSt = this.giosAirQuality.GetStations().Result;
                    if (rSt == null)
                        rSt = new System.Collections.Generic.List<Station>();
                    foreach (var si in rSt)
                    {
                        LocalStation ls = new LocalStation();
                        ls.station = si;
                        ls.sensors = new System.Collections.Generic.List<LocalSensor>();
                        stations.Add(ls);
                    }                
                }
            }
        }


        private GiosAirQuality giosAirQuality = new GiosAirQuality();

        private void RefreshStationSensorsIfNeeded(LocalStation localStation)
        {
            // Two requests for the same station may arrive at once; only the first fills its
            // sensors. A failed sensor list request (null) throws here, so the caller marks the
            // station as failed.
            lock (localStation)
            {
                // Sensors are loaded only while the list is empty. Later reloads reuse the same
                // sensors and refresh only their data.
                if (localStation.sensors == null || localStation.sensors.Count == 0)
                {
                    var rSensors = this.giosAirQuality.GetSensors(localStation.station.id).Result;
                    foreach (var sensor in rSensors)
                    {
                        LocalSensor ls = new LocalSensor();
                        ls.sensor = sensor;
                        localStation.sensors.Add(ls);
                    }
                }
            }
        }


        /// <summary>
        /// Runs the lookup on the thread pool and passes the result to the callback. The result is
        /// null for an unknown id. The returned task completes after the callback returns.
        /// </summary>
        public Task GetStationDataAsync(int id, Action<LocalStation> callback)
        {
            return Task.Run(() =>
                {
                    GetStationData(id, callback);
                });
        }

        private void GetStationData(int id, Action<LocalStation> callback)
        {            
            LocalStation localStation = GetStationData(id);
            // DynamicInvoke calls the delegate through reflection. An exception thrown by the
            // callback arrives in the task wrapped in a TargetInvocationException.
            callback.DynamicInvoke(localStation);
        }

        private LocalStation GetStationData(int id)
        {
            LocalStation localStation = GetStationDataFromMem(id);
            // A station that failed to load keeps its previous loadDate. For a station that was
            // never loaded, this is the default value. Either way, the next request retries it.
            if (localStation == null || localStation.loadDate.AddMinutes(AIR_Q_REFRESH_MINUTES) < DateTime.Now)
            {
                return GetStationFromServer(id);
            }
            else
            {
                return localStation;
            }
        }

        /// <summary>
        /// Returns null only when the id is not among the stations. Otherwise it returns the
        /// station, and success and message report the outcome. Index or sensor data fetched before
        /// a failure stays on the object.
        /// </summary>
        private LocalStation GetStationFromServer(int id)
        {
            RefreshStationsIfNeeded();
            LocalStation localStation = GetStationDataFromMem(id);
            if (localStation == null)
                return null;
            try
            {
                RefreshStationSensorsIfNeeded(localStation);
                localStation.stIndex = this.giosAirQuality.GetIndex(localStation.station.id).Result;
                foreach (var sensor in localStation.sensors)
                {
                    sensor.sensorData = this.giosAirQuality.GetData(sensor.sensor.id).Result;   
                }
                // The time is stamped only after every fetch has returned, so a thrown exception
                // keeps the old time and forces a retry.
                localStation.loadDate = DateTime.Now;
                localStation.success = true;
                localStation.message = "";
            }
            catch(Exception e)
            {
                localStation.success = false;
                localStation.message = e.Message;
            }
            return localStation;                
        }

        /// <summary>
        /// Searches the list linearly under its lock and returns the first station with the id, or
        /// null.
        /// </summary>
        public LocalStation GetStationDataFromMem(int id)
        {
            lock (stations)
            {
                foreach(LocalStation s in stations)
                {
                    if (s.station.id == id)
                        return s;
                }
            }
            return null;
        }              

        /// <summary>
        /// Reads the cached level name without loading anything. It returns an empty string when
        /// the id is unknown or the station has no index yet, because the null access is caught.
        /// </summary>
        public string GetStationAirIndexLevelName(int id)
        {
            try
            {
                foreach (LocalStation s in stations)
                {
                    if (s.station.id == id)
                        return s.stIndex.stIndexLevel.indexLevelName;
                }
            }
            catch(Exception)
            {
            }
            return "";
        }

    }

    /// <summary>
    /// Pairs a sensor with its latest readings. sensorData is null until it is loaded, or when the
    /// data request fails.
    /// </summary>
    public class LocalSensor
    {
        public Sensor sensor { get; set; }
        public SensorData sensorData { get; set; }
    }

    /// <summary>
    /// Cached state of one station. loadDate is the time of the last successful load, success
    /// reports the last attempt, and message holds the exception text after a failure or is empty
    /// after a success.
    /// </summary>
    public class LocalStation
    {
        public DateTime loadDate { get; set; }
        public Boolean success { get; set; }
        public String message { get; set; }
        public Station station { get; set; }
        public StIndex stIndex { get; set; }
        public List<LocalSensor> sensors { get; set; }
    }

}
