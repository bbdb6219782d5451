using System;
using System.Collections.Generic;
using System.Linq;

using RbmCommon.Helpers.Description;
using RbmCommon.Models;

namespace RbmDataExporter.Handlers
{
    /// <summary>
    /// One element of the connection graph, with its place on the drawing.
    /// </summary>
    internal sealed class GraphNode
    {
        internal int ElementId { get; set; }

        internal string Label { get; set; }

        internal string Function { get; set; }

        /// <summary>False for neighbours shown one level deep, whose own connections are not drawn.</summary>
        internal bool DrawConnections { get; set; }

        internal double X { get; set; }

        internal double Y { get; set; }
    }

    /// <summary>
    /// One connection between two elements, drawn once whichever side stores it.
    /// </summary>
    internal sealed class GraphEdge
    {
        internal int FromElementId { get; set; }

        internal int ToElementId { get; set; }

        /// <summary>The stored connection value (a ConnectionSubType as int).</summary>
        internal int ConnectionValue { get; set; }

        internal string Description { get; set; }

        /// <summary>Hazardous connections (values from 250 up) are drawn dashed.</summary>
        internal bool IsHazardous { get; set; }

        /// <summary>"#RRGGBB".</summary>
        internal string Color { get; set; }
    }

    internal sealed class ConnectionGraph
    {
        internal List<GraphNode> Nodes { get; } = new List<GraphNode>();

        internal List<GraphEdge> Edges { get; } = new List<GraphEdge>();

        internal double Width { get; set; }

        internal double Height { get; set; }
    }

    /// <summary>
    /// Turns the exported connection data into nodes on a circle and coloured edges. It uses no WPF
    /// type, so it can run (and be tested) without a window.
    /// </summary>
    internal static class ConnectionGraphLayout
    {
        internal const double NodeSpacing = 90;
        internal const double MinRadius = 150;
        internal const double Margin = 160;

        /// <summary>
        /// Nodes in the order of data, then any connected element that data does not list. Edges come from the entries whose
        /// DrawElementConnections is true; a pair of elements gets one edge. Labels are
        /// "id", the family and type, and the level when showLevelOfEachConnection is true.
        /// </summary>
        internal static ConnectionGraph Compute(IEnumerable<ExportConnectionData> data, bool showLevelOfEachConnection)
        {
            var graph = new ConnectionGraph();
            var nodes = new Dictionary<int, GraphNode>();
            foreach (var entry in data)
            {
                int id = entry.BasicInfo.ElementId;
                var node = new GraphNode
                {
                    ElementId = id,
                    Label = GetLabel(entry.BasicInfo, showLevelOfEachConnection),
                    Function = entry.Function,
                    DrawConnections = entry.DrawElementConnections
                };
                nodes.Add(id, node);
                graph.Nodes.Add(node);
            }

            var drawnPairs = new HashSet<Tuple<int, int>>();

            foreach (var entry in data.Where(x => x.DrawElementConnections))
            {
                int fromId = entry.BasicInfo.ElementId;

                foreach (var connection in entry.Connections.OrderBy(x => x.Key))
                {
                    int toId = connection.Key;
                    var pair = Tuple.Create(Math.Min(fromId, toId), Math.Max(fromId, toId));
                    if (!drawnPairs.Add(pair))
                        continue;

                    if (!nodes.ContainsKey(toId))
                    {
                        var node = new GraphNode { ElementId = toId, Label = toId.ToString() };
                        nodes.Add(toId, node);
                        graph.Nodes.Add(node);
                    }

                    var subType = (ConnectionSubType)connection.Value;
                    graph.Edges.Add(new GraphEdge
                    {
                        FromElementId = fromId,
                        ToElementId = toId,
                        ConnectionValue = connection.Value,
                        Description = SystemEnumDescription.GetSystemEnumDescription(subType),
                        IsHazardous = ExportExcelReport.IsHazardousConnection(subType),
                        Color = ConnectionSubTypesColors.ConnectionColorAsRGBString[subType.ToString()]
                    });
                }
            }

            PlaceOnCircle(graph);

            return graph;
        }

        private static string GetLabel(ElementInfo info, bool showLevel)
        {
            string label = info.ElementId.ToString();

            if (!string.IsNullOrWhiteSpace(info.FamilyTypeName))
                label += "\n" + info.FamilyTypeName;

            if (showLevel)
                label += "\n" + (string.IsNullOrWhiteSpace(info.LevelName) ? ExportExcelReport.NoLevel : info.LevelName);

            return label;
        }

        /// <summary>
        /// Spreads the nodes evenly on a circle, starting at the top, with room around it for the
        /// labels. One node sits in the centre.
        /// </summary>
        private static void PlaceOnCircle(ConnectionGraph graph)
        {
            int count = graph.Nodes.Count;
            double radius = count <= 1 ? 0 : Math.Max(MinRadius, count * NodeSpacing / (2 * Math.PI));
            double centre = radius + Margin;

            for (int i = 0; i < count; i++)
            {
                double angle = 2 * Math.PI * i / count - Math.PI / 2;
                graph.Nodes[i].X = centre + radius * Math.Cos(angle);
                graph.Nodes[i].Y = centre + radius * Math.Sin(angle);
            }

            graph.Width = 2 * centre;
            graph.Height = 2 * centre;
        }
    }
}
