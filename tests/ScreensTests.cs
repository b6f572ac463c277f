// Screens no other test opens: the photo zoom of a flash pass's holder photo, and the test screens that show
// the children of the node named by their NodeID extra (started as `adb shell am start` would).
using System;
using Xunit;
using static Tests.DeviceRun;

namespace Tests
{
	public class ScreensTests
	{
		[Fact]
		public void The_flash_pass_holders_photo_opens_zoomed_and_closes_on_a_tap_or_when_the_app_leaves_the_screen ()
		{
			var run = DeviceRun.Run ("tap OK", "tap My tickets", "tap Word of the day", "tap Pass holder", "home", "resume",
				"tap Pass holder", "tap image");
			// The photo shows once decoded from the pass's Ticket_PhotoID (it is hidden until then).
			Assert.Contains ("TouchHighlightImageButton #imgPhotoID desc \"Pass holder\"", After (run, "tap Word of the day"));
			foreach (var zoom in new[] { After (run, "tap Pass holder"), After (run, "tap Pass holder", 2) }) {
				Assert.StartsWith ("tap Pass holder\n== ImageActivity (over ABS_Browser_Activity > ABS_Browser_Activity > ABS_Browser_Activity) ==", zoom);
				Assert.Contains ("RelativeLayout #rel_image_holder\n  ImageView #image desc \"Pass holder\"", zoom);
			}
			// Leaving the app closes the zoom for good; so does a tap on the photo.
			foreach (var command in new[] { "resume", "tap image" }) {
				Assert.StartsWith (command + "\n== ABS_Browser_Activity (over ABS_Browser_Activity > ABS_Browser_Activity) ==", After (run, command));
				Assert.Contains ("#txtTicketCode", After (run, command));
			}
			Assert.DoesNotContain ("crash:", run.Output);
		}

		[Fact]
		public void The_node_view_test_screen_shows_each_child_of_its_node_ten_times ()
		{
			var run = DeviceRun.Run ("tap OK", "start ActivityNodeView NodeID=gc-shop");
			Assert.StartsWith ("start ActivityNodeView NodeID=gc-shop\n== ActivityNodeView (over ABS_Browser_Activity) ==\nLinearLayout #layoutMenu\n", run.Last);
			Assert.Equal (10, Count (run.Last, "TextView #title \"Day pass\"\n      TextView #subtitle \"24 hours of charging\"\n"));
			// A child without a subtitle hides the subtitle.
			Assert.Equal (10, Count (run.Last, "TextView #title \"Accessories\"\n  LinearLayout #layoutParent\n"));
			Assert.DoesNotContain ("crash:", run.Output);
		}

		[Fact]
		public void The_fragment_view_test_screen_shows_each_child_as_a_cell_ten_times_and_a_tap_opens_it ()
		{
			var run = DeviceRun.Run ("tap OK", "start ActivityFragmentView NodeID=gc-shop", "tap Accessories");
			var cells = After (run, "start ActivityFragmentView NodeID=gc-shop");
			Assert.StartsWith ("start ActivityFragmentView NodeID=gc-shop\n== ActivityFragmentView (over ABS_Browser_Activity) ==\nLinearLayout #layoutMenu\n", cells);
			Assert.Equal (10, Count (cells, "TextView #title \"Day pass\"\n    TextView #subtitle_one \"From £5.00\"\n"));
			Assert.Equal (10, Count (cells, "TextView #title \"Your basket\"\n    TextView #subtitle_one \"See what is in it, take things out\"\n"));
			Assert.StartsWith ("tap Accessories\n== ABS_Browser_Activity (over ABS_Browser_Activity > ActivityFragmentView) ==", run.Last);
			Assert.Contains ("TextView #title \"Type 2 cable (5 m)\"", run.Last);
			Assert.DoesNotContain ("crash:", run.Output);
		}

		[Fact]
		public void The_row_fragments_test_screen_puts_children_in_rows_by_their_widths_and_a_tap_opens_one ()
		{
			var run = DeviceRun.Run ("tap OK", "start ActivityRowFragments NodeID=gc-quick", "tap Shop", "back",
				"start ActivityRowFragments NodeID=gc-shop");
			// Two cells of 50% share one row (the count starts at 1).
			var quick = After (run, "start ActivityRowFragments NodeID=gc-quick");
			Assert.Contains ("== ActivityRowFragments (over ABS_Browser_Activity) ==\nScrollView #scrollview\n  LinearLayout #layoutHost\n    TextView \"Map\"\n    TextView \"Shop\"\n", quick);
			Assert.Contains ("toast: row count: 2", quick);
			Assert.StartsWith ("tap Shop\n== ABS_Browser_Activity (over ABS_Browser_Activity > ActivityRowFragments) ==", After (run, "tap Shop"));
			Assert.Contains ("TextView #title \"Day pass\"", After (run, "tap Shop"));
			// Children without a width get a row each, and each child shows once.
			Assert.Contains ("toast: row count: 7", run.Last);
			foreach (var name in new[] { "Day pass", "Week pass", "Accessories", "Your basket", "Buy again", "Charge bundle" })
				Assert.Equal (1, Count (run.Last, "TextView \"" + name + "\"\n"));
			Assert.DoesNotContain ("crash:", run.Output);
		}

		[Fact]
		public void The_dynamic_layout_test_screen_shows_each_child_as_a_cell_five_times_and_a_tap_opens_it ()
		{
			var run = DeviceRun.Run ("tap OK", "start ActivityFragment_DynamicLayout NodeID=gc-shop", "tap Accessories");
			var cells = After (run, "start ActivityFragment_DynamicLayout NodeID=gc-shop");
			Assert.StartsWith ("start ActivityFragment_DynamicLayout NodeID=gc-shop\n== ActivityFragment_DynamicLayout (over ABS_Browser_Activity) ==\nFrameLayout #rootContainerView\n", cells);
			Assert.Equal (5, Count (cells, "TextView \"Day pass\"\n  TextView \"24 hours of charging\"\n"));
			Assert.Contains ("toast: 30 nodes rendered", cells);
			Assert.StartsWith ("tap Accessories\n== ABS_Browser_Activity (over ABS_Browser_Activity > ActivityFragment_DynamicLayout) ==", run.Last);
			Assert.DoesNotContain ("crash:", run.Output);
		}
	}
}
