/*
 * Finds the device's country from its public IP using one of three web services, chosen by
 * serviceNumber. GetIpCountry is a Unity coroutine: it waits a growing delay, downloads on a
 * worker task, parses the response for that service and accepts a two-letter code other than XX. A
 * download or parse exception leads to another attempt, up to maxRetries, while a parsed but
 * invalid code ends the loop. It then logs and sends an analytics event with the country and the
 * error text, and IsInEU reads the stored result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using System.Xml.Linq;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Analytics;


namespace Selmezo.Main.App
{
    public class LocationService
    {
        private static readonly string Tag = "{" + typeof(LocationService) + "}";

        /// <summary>
        /// Two-letter codes compared exactly against Location. Both UK and GB are listed, and
        /// both EL and GR for Greece.
        /// </summary>
        private readonly string[] _euCountries =
        {
            "LI", "NO", "IS", "CH", "BE",
            "BG", "CZ", "DK", "DE", "EE",
            "IE", "EL", "ES", "FR", "HR",
            "IT", "CY", "LV", "LT", "LU",
            "HU", "MT", "NL", "AT", "PL",
            "PT", "RO", "SI", "SK", "FI",
            "SE", "UK", "GB", "GR"
        };
        /// <summary>
        /// Error texts thrown as exception messages and reported in analytics;
        /// _locationErrorNoError is reported when the last attempt raised no exception.
        /// </summary>
        private readonly string _locationErrorIsEmpty = "*ErrorCountryIsEmpty*";
        private readonly string _locationErrorIsNo2Chars = "*ErrorCountryNo2Chars*";
        private readonly string _locationErrorIsNull = "*ErrorCountryIsNull*";
        private readonly string _locationErrorIsXX = "*ErrorCountryXX*";
        private readonly string _locationErrorNoError = "*NoError*";
        private bool _isLocationDetected;
        private string _location = "*InitialValue*";


        /// <summary>
        /// True while a GetIpCountry run is in progress; it is cleared only at the very end, after
        /// reporting.
        /// </summary>
        public bool IsWorking { get; private set; }

        public string Location => _location;

        [NotNull]
        internal IEnumerator GetIpCountry(int serviceNumber = 1, int maxRetries = 5)
        {

            // The check and the set below happen before the first yield, so only one run per
            // instance reaches the network at a time.
            if (IsWorking || _isLocationDetected)
            {
                Debug.LogWarning(Tag + " already getting (or have got) ip country");
                yield break;
            }

            IsWorking = true;

            string locationServiceUrl = string.Empty;
            switch (serviceNumber)
            {
                case 1:
                    locationServiceUrl = "http://api.wipmania.com/";
                    break;

                case 2:
                    locationServiceUrl = "http://ipinfo.io/country";
                    break;

                case 3:
                {
                    //  https://ipstack.com
                    var ipStackKey = "YOUR_IPSTACK_ACCESS_KEY";


                    locationServiceUrl = "http://api.ipstack.com/check?access_key="
                                         + ipStackKey
                                         + "&output=xml&fields=country_code";


                    break;
                }
            }

            if (string.IsNullOrEmpty(locationServiceUrl))
            {
                Debug.LogError(Tag + " no server !!!");
            }

            // Trying to connecting to server 5 times
            var connectionRetries = 0;
            var exceptionMessage = string.Empty;
            // The loop ends on success, when MyApp.IsActive turns false, or after maxRetries
            // attempts; an invalid code jumps the counter straight to maxRetries.
            while (MyApp.IsActive && !_isLocationDetected && connectionRetries < maxRetries)
            {
                Debug.Log(Tag + " Connecting to location service " + locationServiceUrl.Split('?')[0]);
                connectionRetries++;
                // Delay before each attempt is 1, 3, 10 and 30 seconds for the first four, then
                // 60; with the default of 5 retries the waits add up to 104 seconds.
                var sec = 60;
                if (connectionRetries == 1)
                    sec = 1;
                if (connectionRetries == 2)
                    sec = 3;
                if (connectionRetries == 3)
                    sec = 10;
                if (connectionRetries == 4)
                    sec = 30;

                yield return new WaitForSeconds(sec);

                using var webClient = new WebClient();
                // The download runs off the main thread, so frames go on while the coroutine waits.
                var download = Task.Run(() => webClient.DownloadStringTaskAsync(locationServiceUrl));
                yield return new WaitUntil(() => download.IsCompleted);

                var locationResponse = string.Empty;
                exceptionMessage = string.Empty;
                try
                {
                    // GetResult rethrows a failed download's exception here, inside the try, so
                    // network errors are logged and retried.
                    locationResponse = download.GetAwaiter().GetResult();
                    Debug.Log(Tag + " Raw location response: " + locationResponse);
                    switch (serviceNumber)
                    {
                        case 1:
                            // Takes the segment between the first and second <br>: "A<br>B<br>C"
                            // becomes "A~B~C", and index 1 gives "B"; a response with no <br>
                            // throws IndexOutOfRangeException and the attempt is retried.
                            _location = locationResponse.Replace("<br>", "~").Split('~')[1];
                            break;

                        case 2:
                            // Keeps the first line, so a body of "DE\n" yields "DE".
                            _location = locationResponse.Split('\n')[0];
                            break;

                        case 3:
                        {
                            // Expects a root element named result that holds country_code; if
                            // either is missing, a NullReferenceException goes to the catch and
                            // the attempt is retried.
                            var xml = XDocument.Parse(locationResponse);
                            var country = xml.Element("result");
                            _location = country.Element("country_code").Value;

                            break;
                        }
                    }


                    // A code is accepted only when it has exactly two characters and is not XX;
                    // anything else ends the loop after this attempt and throws a message naming
                    // the reason.
                    if (!string.IsNullOrEmpty(_location) && _location.Length == 2 && _location != "XX")
                    {
                        //OK
                        _isLocationDetected = true;
                    }
                    else
                    {
                        //Error
                        connectionRetries = maxRetries;

                        if (_location == null)
                        {
                            _location = _locationErrorIsNull;
                            throw new Exception(_locationErrorIsNull);
                        }

                        if (_location == string.Empty)
                        {
                            _location = _locationErrorIsEmpty;
                            throw new Exception(_locationErrorIsEmpty);
                        }

                        if (!string.IsNullOrEmpty(_location) && _location.Length != 2)
                        {
                            throw new Exception(_locationErrorIsNo2Chars);
                        }

                        if (_location == "XX")
                        {
                            throw new Exception(_locationErrorIsXX);
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    exceptionMessage = e.Message;
                }
            }

            
            // Report packet
            var locationError = _locationErrorNoError;

            // The last attempt's exception message, if any, becomes the reported error, because
            // each try resets exceptionMessage at its start.
            if (!string.IsNullOrEmpty(exceptionMessage)) locationError = exceptionMessage;
            if (locationError == null) locationError = _locationErrorIsNull;
            else if (locationError == string.Empty) locationError = _locationErrorIsEmpty;

            Debug.Log(Tag + " Country" + serviceNumber
                      + "=" + _location + "; chars=" + _location.Length
                      + "; CountryError" + serviceNumber
                      + "=" + locationError);

            // The keys carry the service number, for example Country2 and CountryError2 for
            // serviceNumber 2, so results from different services stay apart.
            Analytics.CustomEvent(Tag, new Dictionary<string, object>
            {
                {"Country" + serviceNumber, _location},
                {"CountryError" + serviceNumber, locationError}
            });

            IsWorking = false;
        }

        /// <summary>
        /// Exact, case-sensitive match of the stored location against the list; an error text or
        /// the initial value has more than two characters and never matches, giving false.
        /// </summary>
        public bool IsInEU()
        {
            var ret = false;
            foreach (var country in _euCountries)
            {
                if (string.Equals(_location, country))
                {
                    ret = true;
                    break;
                }
            }

            return ret;
        }
    }
}
