// Maps, location, geofences and push: the list's map (markers, clusters, selection, region reloads, the
// full-screen map), the drawer's map, the cycle-hire screen, directions, location fixes, the regions the
// app watches (live and sent late), geolocation alerts, and push messages and tokens.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core;
using Newtonsoft.Json.Linq;
using Xunit;
using static Tests.DeviceRun;

namespace Tests
{
	public class MapsTests
	{
		static readonly string[] ChargePoints = { "tap OK", "tap Charge points" };

		static readonly Dictionary<string, string> German = new Dictionary<string, string> { ["LC_ALL"] = "de_DE.UTF-8" };

		[Fact]
		public void The_list_map_shows_the_geo_tags_points_and_an_info_window_opens_its_point ()
		{
			var run = DeviceRun.Run (Then (ChargePoints, "tap Waterloo", "tap info King's Cross"));
			Assert.Contains ("MapView #map markers: Charge points near you (transparent); Strand; Waterloo; Victoria; King's Cross; Greenwich\n", run.Screens[2]);
			Assert.Contains ("markers: Charge points near you (transparent); Strand; Waterloo [info: 4 × 50 kW rapid]; Victoria;", run.Screens[3]);
			Assert.StartsWith ("tap info King's Cross\n== ABS_Browser_Activity (over ABS_Browser_Activity > ABS_Browser_Activity) ==", run.Last);
			Assert.Contains ("\"Six 50 kW rapid chargers in the station car park, open day and night.\"", run.Last);
			Assert.DoesNotContain ("crash:", run.Output);
		}

		[Fact]
		public void Over_fifty_points_the_map_clusters_them_and_a_tapped_point_becomes_the_forms_value ()
		{
			using var data = new DataFolder ();
			var run = DeviceRun.RunIn (data, Then (ChargePoints, "tap Street chargers", "tap 8", "tap 6", "tap Parkway, Camden", "tap Reserve"));
			Assert.Contains ("MapView #map markers: 6; 12; 11; 10; 9; 8\n", run.Screens[3]);
			Assert.Contains ("markers: 6; 12; 11; 10; 9; Greenland Road, Camden; Parkway, Camden;", run.Screens[4]);
			// Another cluster opens after the first.
			Assert.Contains ("markers: 12; 11; 10; 9; Greenland Road, Camden;", run.Screens[5]);
			Assert.Contains ("; Westferry Road, Canary Wharf;", run.Screens[5]);
			Assert.StartsWith ("tap Reserve\n== ABS_Browser_Activity", run.Last);
			Assert.Contains ("TextView #subtitle_one \"Parkway, Camden\"", run.Last);
			var submission = data.ServerLog ("submissions").Single ();
			Assert.Equal ("Parkway, Camden", (string) submission["Values"]["gc-street-choice"]);
		}

		[Fact]
		public void Moving_the_map_reloads_its_points_for_the_region_shown ()
		{
			var run = DeviceRun.Run (Then (ChargePoints, "pan 51.5308 -0.1238 15", "pan 51.4826 -0.0077 14"));
			// The reply's first GeoTag, the region itself, is left out; its first point is drawn to be seen.
			Assert.Contains ("MapView #map markers: King's Cross\n", run.Screens[3]);
			Assert.Contains ("MapView #map markers: Greenwich\n", run.Last);

			// The drawer's map with its path points hidden: the points never drawn have no marker to take away,
			// and zoomed out again it shows only its first point, as at first.
			using var data = new DataFolder ();
			data.ServerData (("content/10-map.json", "\"Tags\": { \"Style.GeoTag.HideParentPoint\": \"1\" } }",
				"\"Tags\": { \"Style.GeoTag.HideParentPoint\": \"1\", \"Style.GeoTag.HidePathMarkers\": \"1\", \"GeoTag.RegionChangeUri\": \"part://Brand.ChargePoints\" } }"),
				("content/10-map.json", "\"ID\": \"gc-office-map\",", "\"ID\": \"gc-office-map\", \"SortOrder\": \"0\","));
			var drawer = DeviceRun.RunIn (data, Then (ChargePoints, "tap Galnora Charge office", "pan 51.5308 -0.1238 15", "pan 51.5 -0.1 12"));
			Assert.Contains ("MapView #map markers: King's Cross\n", drawer.Screens[4]);
			Assert.Contains ("MapView #map markers: Galnora House (transparent)\n", drawer.Last);
			Assert.DoesNotContain ("crash:", drawer.Output);
		}

		[Fact]
		public void The_list_maps_expand_button_and_a_tap_on_it_open_the_full_screen_map ()
		{
			var run = DeviceRun.Run (Then (ChargePoints, "tap button_expand_map", "back", "tap map"));
			foreach (var screen in new[] { run.Screens[3], run.Last }) {
				Assert.Contains ("== MapActivity_Clustering (over ABS_Browser_Activity > ABS_Browser_Activity) ==", screen);
				Assert.Contains ("TextView #map_title \"Charge points near you\"", screen);
				Assert.Contains ("markers: Charge points near you (transparent); Strand; Waterloo; Victoria; King's Cross; Greenwich", screen);
			}
		}

		[Fact]
		public void The_drawers_map_opens_the_full_screen_map_whose_directions_start_at_the_last_fix ()
		{
			// On a phone whose language writes decimal commas: the address still has decimal points.
			using var data = new DataFolder ();
			var run = DeviceRun.RunIn (data, German, Then (ChargePoints, "tap Galnora Charge office", "tap map", "location 51.5101 -0.1340", "tap Browser_Base_GeoTag_NavigateButton"));
			Assert.Contains ("FrameLayout #navigation_drawer", run.Screens[3]);
			Assert.Contains ("MapView #map markers: Galnora House (transparent); Main entrance; Visitor parking", run.Screens[3]);
			Assert.StartsWith ("tap map\n== MapActivity (over ABS_Browser_Activity > ABS_Browser_Activity > ABS_Browser_Activity) ==", run.Screens[4]);
			Assert.Contains ("request to another app: Intent { act=android.intent.action.VIEW dat=http://maps.google.com/maps?saddr=51.5101,-0.134&daddr=51.5,-0.1 }", run.Last);
			Assert.DoesNotContain ("crash:", run.Output);
		}

		[Fact]
		public void The_cycle_hire_screen_shows_its_map_tabs_and_cells_and_the_map_reloads_when_moved ()
		{
			var run = DeviceRun.Run (Then (ChargePoints, "tap Map and list", "tap Rapid chargers only: tap for all", "tap South", "pan 51.5308 -0.1238 14"));
			var hire = run.Screens[3];
			Assert.StartsWith ("tap Map and list\n== CycleHireActivity (over ABS_Browser_Activity > ABS_Browser_Activity) ==", hire);
			foreach (var text in new[] { "TextView \"North\"", "TextView \"South\"", "TextView \"King's Cross\"", "EditText \"\" hint \"Your postcode\"", "ImageView desc \"Rapid chargers only: tap for all\"" })
				Assert.Contains (text, hire);
			// The toggle shows one of its two pictures, and a tap swaps them.
			Assert.DoesNotContain ("ImageView desc \"All chargers: tap for rapid chargers only\"", hire);
			Assert.Contains ("ImageView desc \"All chargers: tap for rapid chargers only\"", run.Screens[4]);
			Assert.DoesNotContain ("ImageView desc \"Rapid chargers only: tap for all\"", run.Screens[4]);
			Assert.Contains ("TextView \"Waterloo\"", run.Screens[5]);
			Assert.Contains ("TextView \"Greenwich\"", run.Screens[5]);
			Assert.Contains ("MapView #listGeoPointsMap markers: King's Cross; Strand; Waterloo\n", run.Last);
			Assert.DoesNotContain ("crash:", run.Output);

			// With the street chargers on it, the screen's map clusters them; each tapped cluster opens, the first after another.
			using var data = new DataFolder ();
			data.ServerData (("content/12-street.json", "\"ParentID\": \"gc-street-geo\"", "\"ParentID\": \"gc-nearby-geo\""));
			var clustered = DeviceRun.RunIn (data, Then (ChargePoints, "tap Map and list", "tap 12", "tap 6"));
			Assert.Contains ("MapView #listGeoPointsMap markers: 6; 12; 11; 10; 9; 8\n", clustered.Screens[3]);
			Assert.Contains ("MapView #listGeoPointsMap markers: 11; 10; 9; 8; ", clustered.Last);
			Assert.Contains ("; Westferry Road, Canary Wharf;", clustered.Last);
		}

		[Fact]
		public void A_fix_given_on_a_later_screen_reaches_the_full_screen_maps_directions ()
		{
			// The fix comes while the cycle-hire screen shows (nothing there listens for fixes): the
			// full-screen map opened next takes the phone's last fix when it connects.
			using var data = new DataFolder ();
			var run = DeviceRun.RunIn (data, German, Then (ChargePoints, "tap Map and list", "location 51.5101 -0.1340", "tap mapExpandButton", "tap button_navigate"));
			Assert.Contains ("== MapActivity_Clustering (over ABS_Browser_Activity > ABS_Browser_Activity > CycleHireActivity) ==", run.Last);
			Assert.Contains ("request to another app: Intent { act=android.intent.action.VIEW dat=http://maps.google.com/maps?saddr=51.5101,-0.134&daddr=51.5074,-0.1278 }", run.Last);
			Assert.DoesNotContain ("Your location cannot be found.", run.Last);
		}

		[Fact]
		public void Entering_and_leaving_the_only_watched_region_shows_the_servers_messages_and_a_tap_opens_the_page ()
		{
			using var data = new DataFolder ();
			string server = data.ServerData ();
			// The server watches this region alone: the app watches a single one too.
			File.WriteAllText (Path.Combine (server, "brands", "net.galnora.core", "regions.json"),
				"[{ \"id\": \"gc-region-kingscross\", \"type\": \"region\", \"latitude\": 51.5308, \"longitude\": -0.1238, \"radius\": 300," +
				" \"OnEnter\": { \"Title\": \"Rapid chargers nearby\", \"Text\": \"Six 50 kW chargers.\", \"TargetID\": \"gc-map\" }," +
				" \"OnExit\": { \"Title\": \"Thanks for charging with us\", \"Text\": \"Tell us how it went.\", \"TargetID\": \"gc-contact\" } }]");
			var run = DeviceRun.RunIn (data, "tap OK", "location 51.5308 -0.1238", "tap Rapid chargers nearby", "location 51.6000 -0.1238");
			Assert.Contains (": Rapid chargers nearby\n", run.Screens[2]);
			Assert.StartsWith ("tap Rapid chargers nearby\n== ABS_Browser_Activity (over ABS_Browser_Activity) ==", run.Screens[3]);
			Assert.Contains ("TextView \"Charge points\"", run.Screens[3]);
			Assert.Contains (": Thanks for charging with us\n", run.Last);
			var events = data.ServerLog ("regionevents").Where (e => (string) e["RegionID"] == "gc-region-kingscross").Select (e => (string) e["Event"]);
			Assert.Equal (new[] { "enter", "exit" }, events);

			// Regions whose type is written "Region" are none the app watches: it starts, with nothing to add.
			using var capitalised = new DataFolder ();
			capitalised.ServerData (("regions.json", "\"type\": \"region\"", "\"type\": \"Region\""));
			Assert.DoesNotContain ("crash:", DeviceRun.RunIn (capitalised, "tap OK", "wait 1").Output);
		}

		[Fact]
		public void A_region_event_made_offline_reaches_the_server_once_the_network_is_back ()
		{
			using var data = new DataFolder ();
			// The app sends what it kept on its minute timer.
			var run = DeviceRun.RunIn (data, "tap OK", "network off", "location 51.5308 -0.1238", "wait 1", "network on", "wait 65");
			Assert.DoesNotContain ("Rapid chargers nearby", run.Output);
			var sent = data.ServerLog ("regionevents").Single ();
			Assert.Equal ("gc-region-kingscross", (string) sent["RegionID"]);
			Assert.Equal ("enter", (string) sent["Event"]);
		}

		[Fact]
		public void A_geolocation_alert_the_server_sets_goes_off_on_arrival_and_is_reported ()
		{
			using var data = new DataFolder ();
			var run = DeviceRun.RunIn (data, Then (ChargePoints, "tap info King's Cross", "tap Remind me when I get there", "location 51.5309 -0.1239"));
			Assert.Contains ("TextView \"Reminder set\"", run.Screens[4]);
			Assert.Contains ("notification 7301: You are at King's Cross - The rapid chargers are on level 1 of the car park.", run.Last);
			Assert.Equal ("kx-arrival", (string) data.ServerLog ("alerts").Single ()["AlertID"]);
		}

		[Fact]
		public void A_push_messages_notification_opens_its_page_and_a_new_token_reaches_the_server ()
		{
			using var data = new DataFolder ();
			// The app shows the message's notification part; of its data it reads only "url".
			var run = DeviceRun.RunIn (data, "tap OK", "tap About us", "push url=part://Brand.Node?id=gc-about", "push body=\"New passes in the shop\" url=part://Brand.Node?id=gc-shop",
				"tap New passes in the shop", "back", "token");
			Assert.DoesNotContain ("notification", run.Screens[3]);
			Assert.Contains (" - New passes in the shop\n", run.Screens[4]);
			// The page opens over the page the user was on, and back returns there.
			Assert.StartsWith ("tap New passes in the shop\n== ABS_Browser_Activity (over ABS_Browser_Activity > ABS_Browser_Activity) ==", run.Screens[5]);
			Assert.Contains ("TextView \"Shop\"", run.Screens[5]);
			Assert.Contains ("\"Day pass\"", run.Screens[5]);
			Assert.StartsWith ("back\n== ABS_Browser_Activity (over ABS_Browser_Activity) ==", run.Screens[6]);
			Assert.Contains ("TextView \"About us\"", run.Screens[6]);
			var device = Directory.GetFiles (Path.Combine (data, "server", "devices")).Select (f => JObject.Parse (File.ReadAllText (f))).Single (d => d["PushToken"] != null);
			Assert.Contains (":APA91b", (string) device["PushToken"]);
			Assert.Equal ("Android", (string) device["PushPlatform"]);
		}

		[Fact]
		public void A_tap_on_a_maps_hidden_parent_point_does_nothing ()
		{
			var run = DeviceRun.Run (Then (ChargePoints, "tap Charge points near you", "tap Galnora Charge office", "tap Galnora House", "tap Main entrance"));
			Assert.Contains ("markers: Charge points near you (transparent); Strand;", run.Screens[3]);
			Assert.DoesNotContain ("[info", run.Screens[3]);
			Assert.Contains ("markers: Galnora House (transparent); Main entrance; Visitor parking", run.Screens[5]);
			Assert.DoesNotContain ("[info", run.Screens[5]);
			Assert.Contains ("markers: Galnora House (transparent); Main entrance [info: Ring the bell]; Visitor parking", run.Last);
		}

		[Fact]
		public void The_clusterer_groups_points_within_a_distance_that_halves_with_each_zoom_level ()
		{
			string Json (string id, double lat, double lon) =>
				"{\"ID\":\"" + id + "\",\"Type\":\"Node.GeoTag\",\"Lat\":\"" + lat.ToString (System.Globalization.CultureInfo.InvariantCulture) +
				"\",\"Long\":\"" + lon.ToString (System.Globalization.CultureInfo.InvariantCulture) + "\"}";
			var nodes = NodeFactory.FromJson ("[" + string.Join (",",
				Json ("a1", 51.500, -0.100), Json ("a2", 51.502, -0.101), Json ("a3", 51.501, -0.104),
				Json ("b1", 51.530, -0.100), Json ("b2", 51.531, -0.102)) + "]").Cast<Node.GeoTag> ().ToList ();
			List<Point> Points () => nodes.Select (n => new Point (n)).ToList ();

			// Zoom 12: within 0.0244 degrees (latitude plus longitude apart); the groups are 0.03 apart.
			var clusters = new GeoTagClusterer ().Cluster (Points (), 12);
			Assert.Equal (new[] { "b1,b2", "a1,a2,a3" }, clusters.Select (c => string.Join (",", c.PointsInCluster.Select (p => p.Id).OrderBy (id => id))));
			// A cluster sits where its first point (the last in the list) is.
			Assert.Equal (51.531, clusters[0].Lat);
			Assert.Equal (-0.102, clusters[0].Long);

			// Zoom 11: within 0.0488 degrees, so all five are one cluster.
			Assert.Equal (5, new GeoTagClusterer ().Cluster (Points (), 11).Single ().PointsInCluster.Count);
		}
	}
}
