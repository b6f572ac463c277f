// Stand-in for the brand's content server: reporting a broken charge point. The first request answers
// with a question (Node.Internal.SimpleRequest: a title, a text box, a button to send and one to
// cancel); sending it (send=1, the text box's value in c3-controlvals) keeps the report.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class FaultReports
    {
        const string PointBox = "fault-point";

        /// <summary>Brand/ReportFault[?send=1].</summary>
        public static Reply ReportFault(ServerRequest request)
        {
            if (request["send"] != "1")
            {
                var question = Nodes.Make("fault-report", "Node.Internal.SimpleRequest", "Report a fault", "Which charge point does not work?");
                var box = Nodes.Make(PointBox, "Node.FormControls.TextBox", "Charge point number");
                var send = Nodes.Link("fault-send", "Send", "part://Brand.ReportFault?send=1");
                var cancel = Nodes.Link("fault-cancel", "Cancel", "internal://null");
                return Reply.Nodes(Nodes.Page(question, new[] { box, send, cancel }));
            }
            var point = request.Control(PointBox).Trim();
            if (point.Length == 0) return Reply.Error("Please give the number of the charge point");
            request.Server.Store.Append("faults", new JObject { ["ChargePoint"] = point, ["Device"] = request.DeviceID, ["UserID"] = request.User?.ID });
            return Reply.Nodes(Nodes.Simple("Thank you. We will look at charge point " + point + " today."));
        }
    }
}
