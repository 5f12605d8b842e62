/*
 * Builds the HTML and JavaScript pages shown in the map browser as strings.
 * GeneratePolylineScriptText writes per-route polyline code into two static fields, and
 * LoadGoogleMapScriptText splices those fields into the map page, so it must run first; calling it
 * again replaces the fields instead of adding to them. The page defines JavaScript functions the
 * host calls by name, such as SetCenter, SetVehicle, AddPointN, SetPolylineNOptions, clearPolyLine
 * and UpdateConnectionStatus. It reports map drags, polyline clicks and the Escape key back
 * through window.chrome.webview.postMessage, as objects with Action and Value fields.
 * connectionLostScriptText builds a separate page that shows only the offline overlay.
 */
using DPSecureApp.Pages.FileManage;
using System;
using System.Globalization;
using System.Reflection;

namespace DPSecureApp.Pages.FileManage
{
    public class GoogleMapScript
    {
        /// <summary>
        /// Read once when the class is first used, then inserted into the Maps API script URL of
        /// every page built afterwards.
        /// </summary>
        static private string googlemapKey = LayoutList.GetGoogleKey();
        /// <summary>
        /// Global declarations and functions placed at the end of the page script: the two style
        /// variables, one variable per polyline, AddPointN, SetPolylineNOptions and clearPolyLine.
        /// </summary>
        static private string polylinesFunctionScript = string.Empty;
        /// <summary>
        /// Statements placed inside initialize(), after map is created, because each polyline needs
        /// the map to attach to; they also assign polyOptions and polyOptions2.
        /// </summary>
        static private string polylinesInitialScript = string.Empty;

        /// <summary>
        /// Returns a page whose overlay and message are shown from the start, unlike the map page,
        /// where they start hidden; calling UpdateConnectionStatus(true) hides them. This page
        /// loads no Maps API script.
        /// </summary>
        public static string connectionLostScriptText()
        {
            string mainpath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string outputText = "Please check internet connection";
            string bitmapPath = "http://ImgSourceFiles/nointernet.png";
            bitmapPath = bitmapPath.Replace('\\', '/');

            return "<!DOCTYPE html>" +
                      "<html>" +
                      "<head>" +
                    "<title>Simple Map</title>" +
                    "<meta name=\"viewport\" content=\"initial-scale=1.0, user-scalable=no\">" +
                    "<meta charset=\"utf-8\">" +
                    "<style> " +
                        "html, body, #map-canvas {" +
                        "        margin: 0;" +
                        "        padding: 0;" +
                        "        height: 100%;" +
                      "      }" +
                 "div#overlay {" +
    "display: block;" +
    "z-index: 2;" +
    "filter:alpha(opacity=80);" +
    "opacity:.8;" +
    "background: #000;" +
     "position: fixed;" +
    "width: 100%;" +
    "height: 100%;" +
    "top: 0px;" +
    "left: 0px;" +
"}" +
"div#overlaymessage {" +
    "display: block;" +
    "background-color:transparent;" +
    "position: fixed;" +
    "top: 50px;" +
    "left: 0px;" +
    "z-index: 3;" +
    "width:100%;" +
    "height:100%;" +
"}" +
                    "</style>" +
                    "<script>" +
                      "function UpdateConnectionStatus(bHasConnection)" +
                      "{" +
"var overlay = document.getElementById('overlay');" +
"var overlaymessage = document.getElementById('overlaymessage');" +
"if(bHasConnection){" +
"overlay.style.display = 'none';" +
"overlaymessage.style.display = 'none';" +
"}else{" +
"overlay.style.display = 'block';" +
"overlaymessage.style.display = 'block';" +
                    "}" +
                    "}" +
                    "</script>" +
                      "</head>" +
                      "<body>" +
                      "<div id='overlay'></div>" +
                 "<div id='overlaymessage' align='center'>" +
                "<img src='" + bitmapPath + "' height='75' width='76'>" +
                "<p align='center'><b><font color='gray' size='4'>" + outputText + "</font></b></p>" +
                "</div>" +
                      "</body>" +
                      "</html>";
        }

        /// <summary>
        /// Builds the code for count polylines, numbered 0 to count-1. Polylines whose index lies
        /// in startIndex..endIndex, both ends included, get the solid red polyOptions and the rest
        /// get the lighter polyOptions2. Example: count 3 with startIndex 1 and endIndex 1 makes
        /// polyLine0 and polyLine2 light and polyLine1 solid. With count 0 no polylines exist, and
        /// clearPolyLine only hides the vehicle marker.
        /// </summary>
        public static void GeneratePolylineScriptText(int count, int startIndex, int endIndex)
        {
            string clearPolyLineScriptText = "function clearPolyLine()";

            string polyLineClickScriptText = "";
            string polyLineListenerScriptText = "";
            // The two styles differ only in color and opacity. They are plain assignments without
            // var, so inside initialize() they set the globals declared in
            // polylinesFunctionScript.
            string polyLineScriptText = "polyOptions = {" +
                    "    strokeColor: '#FF0000'," +
                     "    strokeOpacity: 0.8," +
                     "    strokeWeight: 6" +
                     "  };" +
                     "polyOptions2 = {" +
                     "    strokeColor: '#FF6464'," +
                     "    strokeOpacity: 0.7," +
                     "    strokeWeight: 6" +
                     "  };";
            // Assigning instead of appending drops the output of any earlier call.
            polylinesInitialScript = polyLineScriptText;
            polylinesFunctionScript = "var polyOptions=null;var polyOptions2=null;";
            // The loop writes the body of clearPolyLine one polyline at a time; its closing brace
            // is added after the loop.
            clearPolyLineScriptText += "{";
            for (int i = 0; i < count; ++i)
            {
                // Each polyline starts as a null global, so clearPolyLine can test it before
                // initialize() has created the polyline.
                polylinesFunctionScript += "var polyLine" + i + "=null;";

                if (i >= startIndex && i <= endIndex)
                {
                    polylinesInitialScript += "polyLine" + i + " = new google.maps.Polyline(polyOptions);";
                }
                else
                {
                    polylinesInitialScript += "polyLine" + i + " = new google.maps.Polyline(polyOptions2);";
                }
                // setMap attaches the polyline to the map that initialize() has just created.
                polylinesInitialScript += "polyLine" + i + ".setMap(map);";
                // AddPointN(x, y) appends a point with x as latitude and y as longitude.
                // SetPolylineNOptions(IsCurrent) switches between the two styles, so the host can
                // change which route is highlighted without rebuilding the page.
                polyLineClickScriptText += "function AddPoint" + i + "(x, y)" +
                    "{var path = polyLine" + i + ".getPath();" +
                    "path.push(new google.maps.LatLng(x, y));}" +
                    "function SetPolyline" + i + "Options(IsCurrent)" +
                    "{" +
                    "if(IsCurrent)" +
                    "{polyLine" + i + ".setOptions(polyOptions);" +
                    "}" +
                    "else" +
                    "{polyLine" + i + ".setOptions(polyOptions2);" +
                    "}" +
                    "}";
                
                // setPath([]) empties the line but keeps the object on the map, ready for new
                // points.
                clearPolyLineScriptText += "if(polyLine" + i + " != null){polyLine" + i + ".setPath([]);}";

                // A click stores the clicked position in clickPoint through placeMarker, then
                // posts a polylineClick message whose Value is "lat,lng", for example
                // "25.03,121.56".
                polyLineListenerScriptText += "google.maps.event.addListener( polyLine" + i + ", 'click', function(event)" +
                    "{" +
                    "        placeMarker(event.latLng, vehicleMarker);" +
                    "        var clickPointLat = clickPoint.lat().toString();" +
                    "       var clickPointLng = clickPoint.lng().toString();" +
                    "       let jsObject = {" +
                    "           Action: 'polylineClick'," +
                    "            Value: clickPointLat + ',' + clickPointLng" +
                    "       };" +
                    "       window.chrome.webview.postMessage(jsObject);" +
                    " } );";
            }
            clearPolyLineScriptText += "vehicleMarker.setVisible(false);"; // in resetting polyline, hide old vehicle marker.
            clearPolyLineScriptText += "}";

            // The functions go after the other page functions, while the listeners run inside
            // initialize() once all polylines exist.
            polylinesFunctionScript += polyLineClickScriptText;
            polylinesFunctionScript += clearPolyLineScriptText;
            polylinesInitialScript += polyLineListenerScriptText;

        }

        /// <summary>
        /// Builds the full map page centered on latitude x and longitude y, with whatever
        /// GeneratePolylineScriptText last stored. The invariant culture makes the decimal
        /// separator a dot: 25.5 stays 25.5 and not 25,5, which LatLng would read as an extra
        /// argument.
        /// </summary>
        public static string LoadGoogleMapScriptText(double x, double y)
        {
            string mainpath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string outputText = "Please check internet connection";

            string currentPosPath = mainpath+ @"/Images/current.png";
            currentPosPath = currentPosPath.Replace('\\', '/');

            string bitmapPath = mainpath + @"/Images/nointernet.png";
            // Backslashes in the install path become forward slashes for use as the img src; for
            // example, C:\App\Images becomes C:/App/Images.
            bitmapPath = bitmapPath.Replace('\\', '/');

            // initialize() runs on the window load event. It creates the map at zoom 16 without
            // street view, map type or fullscreen controls and adds a hidden vehicle marker. When
            // a drag starts it posts mapClick with the last clickPoint, and it posts PressKey with
            // Value Escape for that key. clickPoint starts at (0,0), and resetMarker sets it to
            // (-1,-1). SetCenter also moves and shows the vehicle marker, LoseSignal hides it, and
            // GetCenter returns the center as a string.
            return "<!DOCTYPE html>" +
                      "<html>" +
                      "<head>" +
                      "<meta name=\"viewport\" content=\"initial-scale=1.0, user-scalable=no\">" +
                      "<meta http-equiv=\"content-type\" content=\"text/html; charset=UTF-8\"/>" +
            "<meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge,chrome=1\" />" +
            "<title>Google Maps</title>" +
                      "<style> " +
                      "html, body " +
                      "{height: 100%;" +
              "  margin: 0;" +
              " padding: 0;" +
           "}" +
            "#map-canvas {" +
              "height: 100%;" +
               "}" +

"div#overlay {" +
    "display: none;" +
    " z-index: 2;" +
    " filter:alpha(opacity=80);" +
    " opacity:.8;" +
    " background: #000;" +
     "position: fixed;" +
    "width: 100%;" +
    " height: 100%;" +
    " top: 0px;" +
    " left: 0px;" +
"}" +
"div#overlaymessage {" +
    "display: none;" +
    " background-color:transparent;" +
    " position: absolute;" +
    " top: 66px;" +
    " left: 285px;" +
    " z-index: 3;" +
    " width:200px;" +
    " height:130px;" +
"}" +
                      "</style>" +

                      "<script src=\"https://maps.googleapis.com/maps/api/js?v=quarterly&key="+googlemapKey+ "\">"+
                      "</script>" +
                      "<script>" +
                      "var geocoder;" +
                      "var map;" +
                      "var vehicleMarker = null;" +
                      "var clickPoint= new google.maps.LatLng(0, 0);" +
                      "var icon = {" +
                          "   path: \"M12,2A6.88,6.88,0,0,0,5,8.75C5,12.87,8.27,16.9,12,22c3.73-5.1,7-9.13,7-13.25A6.88,6.88,0,0,0,12,2Zm0,11a4.5,4.5,0,1,1,4.5-4.5A4.5,4.5,0,0,1,12,13Z\"," +
                          "   fillColor: '#960014'," +  // dark red
                          "   fillOpacity: 1," +
                          "   strokeWeight: 0," +
                          "   anchor: new google.maps.Point(12, 24)" +
                      "};" +
                      "function initialize()" +
                      "{" +
                      "geocoder = new google.maps.Geocoder();" +
                      "var mapOptions = {" +
                      "zoom: 16," +
                      "                   center: new google.maps.LatLng(" + x.ToString(CultureInfo.InvariantCulture) + "," + y.ToString(CultureInfo.InvariantCulture) + ")," +
                      "                   mapTypeId: google.maps.MapTypeId.ROADMAP, " +
                          "                   streetViewControl: false," +
                          "                   mapTypeControl: false," +
                          "                   fullscreenControl: false," +
                          "                   clickableIcons: false " +
                      "};" +
                      "map = new google.maps.Map(document.getElementById('map-canvas'), mapOptions);" +

"vehicleMarker = new google.maps.Marker({" +
    "clickable: false,"+
    "icon: icon," +
    "position: new google.maps.LatLng(0,0)," +
    " visible: false" +
 "});" +
 "vehicleMarker.setMap(map);" +

"map.addListener('dragstart', () => {" +
"var clickPointLat = clickPoint.lat().toString();" +
"var clickPointLng = clickPoint.lng().toString();" +
"let jsObject = {" +
"Action: 'mapClick'," +
" Value: clickPointLat + ',' + clickPointLng" +
"};" +
"window.chrome.webview.postMessage(jsObject);" +
" });" +
                      "map.setOptions({clickableIcons: false, streetViewControl: false, mapTypeControl: false});" +
"window.addEventListener('keydown', function(e) { " +
"   if (e.key !== 'Escape') { return; }" +
"   let jsObject = { " +
"      Action: 'PressKey', " +
"       Value: 'Escape'" +
"   };" +
  "   window.chrome.webview.postMessage(jsObject);" +
" });" +

                      polylinesInitialScript +
                      "}" +
                       "function SetCenter(x, y)" +
                       "{" +
                       "map.setCenter(new google.maps.LatLng(x, y));" +
                       "SetVehicle(x, y);" +
                       "}" +
                       "function SetVehicle(x, y)" +
                       "{" +
                       "vehicleMarker.setPosition(new google.maps.LatLng(x, y));" +
                       "vehicleMarker.setVisible(true);" +
                       "}" +
                       "function placeMarker(location,marker)" +
                       "{" +
                       "clickPoint = new google.maps.LatLng(location.lat(), location.lng());" +
                       "}" +
                         "function resetMarker()" +
                         "{" +
                         "clickPoint = new google.maps.LatLng(-1, -1);" +
                         "}" +
                         "function LoseSignal()" +
                         "{" +
                         "vehicleMarker.setVisible(false);" +
                         "}" +
                      "function GetCenter()" +
                      "{" +
                      "return map.getCenter().toString();" +
                     "}" +
                        "function UpdateConnectionStatus(bHasConnection)" +
                        "{" +
                         "var overlay = document.getElementById('overlay');" +
                         "var overlaymessage = document.getElementById('overlaymessage');" +
                         "if(bHasConnection){" +
                         "overlay.style.display = 'none';" +
                         "overlaymessage.style.display = 'none';" +
                         "}else{" +
                         "overlay.style.display = 'block';" +
                         "overlaymessage.style.display = 'block';" +
                        "}" +
                        "}" +
                     "google.maps.event.addDomListener(window, 'load', initialize);" +
                     polylinesFunctionScript +
                      "</script>" +
                      "</head>" +
                      "<body>" +
 "<div id='overlay'></div>" +
 "<div id='overlaymessage' align='center'>" +
"<img src='" + bitmapPath + "' height='75' width='76'>" +
"<p align='center'><b><font color='gray' size='4'>" + outputText + "</font></b></p>" +
                    "</div>" +
                      "<div id=\"map-canvas\" style=\"z-index: 1;\"></div>" +
                      "</body>" +
                      "</html>";
        }
    }
}
