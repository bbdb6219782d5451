/*
 * Holds the fixed table that describes the RBIM menu. It is a static dictionary keyed by ItemKey,
 * and each value is an ordered list of RevitCommand descriptors. A descriptor carries display
 * text, tooltips, an image name, a separator flag and, for entries that run something, the name of
 * the command's type. Nothing in the class computes or changes these entries: the static field
 * initializer builds them once, before the field is first read, and every reader shares the same
 * dictionary and lists. Entries that point at a command class take CommandName from nameof and
 * ClassName from typeof(...).FullName, so renaming or moving that class updates both strings at
 * compile time. ImageName and the display texts are plain literals that have to be kept in step by
 * hand.
 */
using System.Collections.Generic;

using ReversibleBIMModule.Commands;

namespace ReversibleBIMModule.RevitAppMenu
{
	/// <summary>
	/// Provides definition of RBIM menu item.
	/// </summary>
	internal class RevitMenuItem
	{
		/// <summary>
		/// Provides definition of RBIM commands per item.
		/// </summary>
		internal static Dictionary<ItemKey, List<RevitCommand>> Items = new Dictionary<ItemKey, List<RevitCommand>>
		{
			{
				ItemKey.CalculateConnections,
				new List<RevitCommand>
				{
					new RevitCommand
					{
						// This entry leads the connection-analysis list and names no class:
						// ClassName is empty and CommandName is a literal rather than a nameof
						// result. The same holds for the first entry of every list in this table
						// that has more than one command. The five entries after it each point at
						// a command type through nameof and typeof(...).FullName. For example, the
						// next entry gets CommandName "DetectConnectionsCommand" and, as
						// ClassName, that type's namespace-qualified name. The leader's
						// CommandName repeats its DisplayName, and across the whole table no two
						// entries share a CommandName.
						AddSeparator = false,
						CommandName = "Connection analysis",
						DisplayName = "Connection analysis",
						ToolTip = "Element connection analysis",
						LongDescription = string.Empty,
						ToolTipFile = string.Empty,
						ImageName = "ConnectionAnalysis",
						ClassName = string.Empty,
						HelpUrl = string.Empty
					},
					new RevitCommand
					{
						AddSeparator = false,
						CommandName = nameof(DetectConnectionsCommand),
						DisplayName = "Detect Connections",
						ToolTip = "Detect Connections",
						LongDescription = @"Application will detect connections between elements.",
						ToolTipFile = string.Empty,
						ImageName = "DetecConnections",
						ClassName = typeof(DetectConnectionsCommand).FullName,
						HelpUrl = string.Empty
					},
					new RevitCommand
					{
						AddSeparator = false,
						CommandName = nameof(ConnectionTypeCommand),
						DisplayName = "Type of connection",
						ToolTip = "Assign type of connection to two elements",
						LongDescription = "Assign type of connection to two elements",
						ToolTipFile = string.Empty,
						ImageName = "TypeOfConnection",
						ClassName = typeof(ConnectionTypeCommand).FullName,
						HelpUrl = string.Empty
					},
					new RevitCommand
					{
						AddSeparator = false,
						CommandName = nameof(SelectUndefinedConnectionsCommand),
						DisplayName = "Highlight undefined connections",
						ToolTip = "Highlight elements with undefined connections.",
						LongDescription = @"Highlight elements in model with undefined connections if there are any.",
						ToolTipFile = string.Empty,
						ImageName = "ConnectionAnalysis",
						ClassName = typeof(SelectUndefinedConnectionsCommand).FullName,
						HelpUrl = string.Empty
					},
					new RevitCommand
					{
						AddSeparator = false,
						CommandName = nameof(HighlightSimilarElementsCommand),
						DisplayName = "Highlight similar elements",
						ToolTip = "Highlight similar elements",
						LongDescription = @"Highlight similar elements",
						ToolTipFile = string.Empty,
						ImageName = "ConnectionAnalysis",
						ClassName = typeof(HighlightSimilarElementsCommand).FullName,
						HelpUrl = string.Empty
					},
					new RevitCommand
					{
						AddSeparator = false,
						CommandName = nameof(UpdateConnectionOnSimilarElementsCommand),
						DisplayName = "Update connections on similar elements",
						ToolTip = "Update connections on similar elements",
						LongDescription = @"Update connections on similar elements",
						ToolTipFile = string.Empty,
						ImageName = "ConnectionAnalysis",
						ClassName = typeof(UpdateConnectionOnSimilarElementsCommand).FullName,
						HelpUrl = string.Empty
					}
				}
			},
			{
				ItemKey.ViewElementData,
				new List<RevitCommand>
				{
					new RevitCommand
					{
						// Each ItemKey appears as a key exactly once. The collection initializer
						// calls Dictionary.Add for every pair, so a repeated key would throw
						// ArgumentException while the type initializes. After that, every later
						// use of RevitMenuItem would fail with TypeInitializationException. This
						// list holds only its command entry, with no class-less leader before it.
						// It sets AddSeparator to true, as do the other two single-entry lists,
						// RbimPropertyPane and RBIMObjectsLibrary.
						AddSeparator = true,
						CommandName = nameof(ViewElementDataCommand),
						DisplayName = "View element data",
						ToolTip = "View element data",
						LongDescription = @"View element data",
						ToolTipFile = string.Empty,
						ImageName = "ViewElementData",
						ClassName = typeof(ViewElementDataCommand).FullName,
						HelpUrl = string.Empty
					}
				}
			},
			{
				ItemKey.RbimPropertyPane,
				new List<RevitCommand>
				{
					new RevitCommand
					{
						// Image names are shared strings, not unique per entry. "ViewElementData"
						// serves both this entry and the one above it, and "ConnectionAnalysis"
						// appears under three keys: CalculateConnections, TcCalculation and Help.
						// Whatever image one of these names stands for therefore applies to every
						// entry that uses it. Unlike CommandName and ClassName here, which nameof
						// and typeof keep tied to RbimPropertyPaneCommand, the literal
						// "ViewElementData" is not checked against anything at compile time.
						AddSeparator = true,
						CommandName = nameof(RbimPropertyPaneCommand),
						DisplayName = "RBIM Parameters",
						ToolTip = "Show or hide the RBIM Parameters pane",
						LongDescription = @"Show or hide the pane that lists the RBIM parameters of the selected element.",
						ToolTipFile = string.Empty,
						ImageName = "ViewElementData",
						ClassName = typeof(RbimPropertyPaneCommand).FullName,
						HelpUrl = string.Empty
					}
				}
			},
			{
				ItemKey.Tools,
				new List<RevitCommand>
				{
					new RevitCommand
					{
						// Leads the Tools list and, like the other leaders, has an empty ClassName
						// and a literal CommandName. The eleven entries after it carry
						// hand-written numbers, "1." through "11.", in their DisplayName text.
						// Those numbers follow the order of the list but are not derived from it.
						// Inserting, removing or moving an entry means renumbering the display
						// names by hand, or the numbers shown will no longer match the list. All
						// twelve entries in this list, the leader included, use the same ImageName
						// "Tools" and set AddSeparator to false.
						AddSeparator = false,
						CommandName = "Tools Command",
						DisplayName = "Tools",
						ToolTip = "Set of tools.",
						LongDescription = string.Empty,
						ToolTipFile = string.Empty,
						ImageName = "Tools",
						ClassName = string.Empty,
						HelpUrl = string.Empty
					},
					new RevitCommand
					{
						AddSeparator = false,
						CommandName = nameof(MaterialTypeCommand),
						DisplayName = "1. Set material type",
						ToolTip = "Set material type",
						LongDescription = "Set material type",
						ToolTipFile = string.Empty,
						ImageName = "Tools",
						ClassName = typeof(MaterialTypeCommand).FullName,
						HelpUrl = string.Empty
					},
					new RevitCommand
					{
						AddSeparator = false,
						CommandName = nameof(ElementCategoryCommand),
						DisplayName = "2. Set category",
						ToolTip = "Set category",
						LongDescription = "Set category",
						ToolTipFile = string.Empty,
						ImageName = "Tools",
						ClassName = typeof(ElementCategoryCommand).FullName,
						HelpUrl = string.Empty
					},
					new RevitCommand
					{
						AddSeparator = false,
						CommandName = nameof(AssemblySequenceCommand),
						DisplayName = "3. Assembly Sequence",
						ToolTip = "Assembly Sequence",
						LongDescription = "Assembly Sequence",
						ToolTipFile = string.Empty,
						ImageName = "Tools",
						ClassName = typeof(AssemblySequenceCommand).FullName,
						HelpUrl = string.Empty
					},
					new RevitCommand
					{
						AddSeparator = false,
						CommandName = nameof(ElementTypologyCommand),
						DisplayName = "4. Set disassembly typology",
						ToolTip = "Set disassembly typology",
						LongDescription = "Set disassembly typology",
						ToolTipFile = string.Empty,
						ImageName = "Tools",
						ClassName = typeof(ElementTypologyCommand).FullName,
						HelpUrl = string.Empty
					},
					new RevitCommand
					{
						AddSeparator = false,
						CommandName = nameof(ElementConditionCommand),
						DisplayName = "5. Set element condition",
						ToolTip = "Set element condition",
						LongDescription = "Set element condition",
						ToolTipFile = string.Empty,
						ImageName = "Tools",
						ClassName = typeof(ElementConditionCommand).FullName,
						HelpUrl = string.Empty
					},
					new RevitCommand
					{
						AddSeparator = false,
						CommandName = nameof(CalculateTotalReusePotentialCommand),
						DisplayName = "6. Calculate total RP",
						ToolTip = "Calculate total RP",
						LongDescription = "Calculate total RP",
						ToolTipFile = string.Empty,
						ImageName = "Tools",
						ClassName = typeof(CalculateTotalReusePotentialCommand).FullName,
						HelpUrl = string.Empty
					},
					new RevitCommand
					{
						AddSeparator = false,
						CommandName = nameof(CalculateDisassemblyStepsCommand),
						DisplayName = "7. Calculate disassembly steps",
						ToolTip = "Calculate disassembly steps",
						LongDescription = "Calculate disassembly steps",
						ToolTipFile = string.Empty,
						ImageName = "Tools",
						ClassName = typeof(CalculateDisassemblyStepsCommand).FullName,
						HelpUrl = string.Empty
					},
					new RevitCommand
					{
						AddSeparator = false,
						CommandName = nameof(SelectElementsInvalidForTotalRpCalculationCommand),
						DisplayName = "8. Highlight invalid RP elements",
						ToolTip = "Highlights elements that are invalid for total RP calculation.",
						LongDescription = @"Highlights elements that are invalid for total RP calculation. Element is invalid for total RP calculation does not have assembly sequence number or defined connections with other elements.",
						ToolTipFile = string.Empty,
						ImageName = "Tools",
						ClassName = typeof(SelectElementsInvalidForTotalRpCalculationCommand).FullName,
						HelpUrl = string.Empty
					},
					new RevitCommand
					{
						AddSeparator = false,
						CommandName = nameof(ElementProductTypeCommand),
						DisplayName = "9. Set Product type",
						ToolTip = "Set element Product type",
						LongDescription = "Set element Product type",
						ToolTipFile = string.Empty,
						ImageName = "Tools",
						ClassName = typeof(ElementProductTypeCommand).FullName,
						HelpUrl = string.Empty
					},
					new RevitCommand
					{
						AddSeparator = false,
						CommandName = nameof(PruneModelCommand),
						DisplayName = "10. Refresh model",
						ToolTip = "Refresh RBIM storage from deleted elements.",
						LongDescription = @"If in some point of model design after detection of connections between elements, an element is deleted from Revit model will cause that some existing elements has connection to non existing element. This tool will clean model from deleted element connections.",
						ToolTipFile = string.Empty,
						ImageName = "Tools",
						ClassName = typeof(PruneModelCommand).FullName,
						HelpUrl = string.Empty
					},
					new RevitCommand
					{
						AddSeparator = false,
						CommandName = nameof(FilterElementsCommand),
						DisplayName = "11. Select elements",
						ToolTip = "Select or filter elements that do not have a value for the selected RBIM parameter.",
						LongDescription = "Select or filter elements that do not have a value for the selected RBIM parameter.",
						ToolTipFile = string.Empty,
						ImageName = "Tools",
						ClassName = typeof(FilterElementsCommand).FullName,
						HelpUrl = string.Empty
					}
				}
			},
			{
				ItemKey.Reporting,
				new List<RevitCommand>
				{
					new RevitCommand
					{
						// Leads the Reporting list. AddSeparator is false on this leader and on
						// the relational-graph entry after it, and true on each of the five
						// entries that follow: assembly list, color coding, to connections, from
						// connections and intermediary matrix. The tooltips of the "to" and "from"
						// entries use escaped quotes, so the stored text contains literal
						// quotation marks around those words. Every entry in this list uses
						// ImageName "Reporting".
						AddSeparator = false,
						CommandName = "Reporting Command",
						DisplayName = "Reporting",
						ToolTip = "Set of tools used for reporting.",
						LongDescription = string.Empty,
						ToolTipFile = string.Empty,
						ImageName = "Reporting",
						ClassName = string.Empty,
						HelpUrl = string.Empty
					},
					new RevitCommand
					{
						AddSeparator = false,
						CommandName = nameof(ViewConnectionGraphCommand),
						DisplayName = "View relational graph",
						ToolTip = "View relational graph.",
						LongDescription = @"View relational graph for all elements in active model.",
						ToolTipFile = string.Empty,
						ImageName = "Reporting",
						ClassName = typeof(ViewConnectionGraphCommand).FullName,
						HelpUrl = string.Empty
					},
					new RevitCommand
					{
						AddSeparator = true,
						CommandName = nameof(AssemblyElementsReportCommand),
						DisplayName = "Assembly sequence list",
						ToolTip = "View elements that are added to assembly sequence.",
						LongDescription = "View all elements that are processed and updated by Assembly Sequence tool.",
						ToolTipFile = string.Empty,
						ImageName = "Reporting",
						ClassName = typeof(AssemblyElementsReportCommand).FullName,
						HelpUrl = string.Empty
					},
					new RevitCommand
					{
						AddSeparator = true,
						CommandName = nameof(ColorCodeCommand),
						DisplayName = "Color Coding RP",
						ToolTip = "Color model elements.",
						LongDescription = "Color model elements.",
						ToolTipFile = string.Empty,
						ImageName = "Reporting",
						ClassName = typeof(ColorCodeCommand).FullName,
						HelpUrl = string.Empty
					},
					new RevitCommand
					{
						AddSeparator = true,
						CommandName = nameof(ReportToConnectionsCommand),
						DisplayName = "To Connections",
						ToolTip = "View \"to\" connections.",
						LongDescription = "View \"to\" connections.",
						ToolTipFile = string.Empty,
						ImageName = "Reporting",
						ClassName = typeof(ReportToConnectionsCommand).FullName,
						HelpUrl = string.Empty
					},
					new RevitCommand
					{
						AddSeparator = true,
						CommandName = nameof(ReportFromConnectionsCommand),
						DisplayName = "From Connections",
						ToolTip = "View \"from\" connections.",
						LongDescription = "View \"from\" connections.",
						ToolTipFile = string.Empty,
						ImageName = "Reporting",
						ClassName = typeof(ReportFromConnectionsCommand).FullName,
						HelpUrl = string.Empty
					},
					new RevitCommand
					{
						AddSeparator = true,
						CommandName = nameof(ReportIntermediaryConnectionMatrixCommand),
						DisplayName = "View intermediary matrix",
						ToolTip = "View intermediary matrix",
						LongDescription = "View intermediary matrix",
						ToolTipFile = string.Empty,
						ImageName = "Reporting",
						ClassName = typeof(ReportIntermediaryConnectionMatrixCommand).FullName,
						HelpUrl = string.Empty
					}
				}
			},
			{
				ItemKey.Export,
				new List<RevitCommand>
				{
					new RevitCommand
					{
						// Leads the Export list, and every entry in it sets AddSeparator to false.
						// ImageName is "Export" on this leader and then splits by entry. The
						// intermediary-matrix export uses "CsvExport", and the nine entries from
						// RP indicators through "Export all quantities reports" use "ExcelExport".
						// The hazardous-elements entry writes "\n" inside a regular, non-verbatim
						// string, so its LongDescription holds a real line break. The @-prefixed
						// strings elsewhere in the table contain no escapes, so for them the
						// prefix changes nothing.
						AddSeparator = false,
						CommandName = "Export Command",
						DisplayName = "Export",
						ToolTip = "Provides data export to multiple file formats.",
						LongDescription = string.Empty,
						ToolTipFile = string.Empty,
						ImageName = "Export",
						ClassName = string.Empty,
						HelpUrl = string.Empty
					},
					new RevitCommand
					{
						AddSeparator = false,
						CommandName = nameof(ExportIntermediaryConnectionMatrixCommand),
						DisplayName = "Export intermediary matrix",
						ToolTip = "Export intermediary matrix",
						LongDescription = "Export intermediary matrix",
						ToolTipFile = string.Empty,
						ImageName = "CsvExport",
						ClassName = typeof(ExportIntermediaryConnectionMatrixCommand).FullName,
						HelpUrl = string.Empty
					},
					new RevitCommand
					{
						AddSeparator = false,
						CommandName = nameof(ExportRPIndicatorsPerElementCommand),
						DisplayName = "Export RP indicators",
						ToolTip = "Export RP indicators",
						LongDescription = "Export RP indicators",
						ToolTipFile = string.Empty,
						ImageName = "ExcelExport",
						ClassName = typeof(ExportRPIndicatorsPerElementCommand).FullName,
						HelpUrl = string.Empty
					},
					new RevitCommand
					{
						AddSeparator = false,
						CommandName = nameof(ExportMaterialsPerElementCommand),
						DisplayName = "Export material per element",
						ToolTip = "Export material per element",
						LongDescription = "Export material per element",
						ToolTipFile = string.Empty,
						ImageName = "ExcelExport",
						ClassName = typeof(ExportMaterialsPerElementCommand).FullName,
						HelpUrl = string.Empty
					},
					new RevitCommand
					{
						AddSeparator = false,
						CommandName = nameof(ExportMaterialsPerElementUnformattedCommand),
						DisplayName = "Export material per element unformatted",
						ToolTip = "Export material per element unformatted",
						LongDescription = "Export material per element unformatted",
						ToolTipFile = string.Empty,
						ImageName = "ExcelExport",
						ClassName = typeof(ExportMaterialsPerElementUnformattedCommand).FullName,
						HelpUrl = string.Empty
					},
					new RevitCommand
					{
						AddSeparator = false,
						CommandName = nameof(ExportHazardousMaterialsPerElementCommand),
						DisplayName = "Export hazardous elements",
						ToolTip = "Export hazardous elements",
						LongDescription = "Export hazardous elements that are hazardous because of material,\nconnection type or their material has hazardous coating.",
						ToolTipFile = string.Empty,
						ImageName = "ExcelExport",
						ClassName = typeof(ExportHazardousMaterialsPerElementCommand).FullName,
						HelpUrl = string.Empty
					},
					new RevitCommand
					{
						AddSeparator = false,
						CommandName = nameof(ExportReuseStrategiesCommand),
						DisplayName = "Export reuse strategies",
						ToolTip = "Export reuse strategies.",
						LongDescription = "Export reuse strategies.",
						ToolTipFile = string.Empty,
						ImageName = "ExcelExport",
						ClassName = typeof(ExportReuseStrategiesCommand).FullName,
						HelpUrl = string.Empty
					},
					new RevitCommand
					{
						AddSeparator = false,
						CommandName = nameof(ExportCircularityImpactCommand),
						DisplayName = "Export circularity impact",
						ToolTip = "Exports 'CO2 and reuse options' and 'Tonnages and reuse options' reports.",
						LongDescription = @"Exports 'CO2 and reuse options' and 'Tonnages and reuse options' reports.",
						ToolTipFile = string.Empty,
						ImageName = "ExcelExport",
						ClassName = typeof(ExportCircularityImpactCommand).FullName,
						HelpUrl = string.Empty
					},
					new RevitCommand
					{
						AddSeparator = false,
						CommandName = nameof(ExportConnectionTypesPerElementCommand),
						DisplayName = "Export connection types per element",
						ToolTip = "Exports connection types per element.",
						LongDescription = @"Exports connection types per element.",
						ToolTipFile = string.Empty,
						ImageName = "ExcelExport",
						ClassName = typeof(ExportConnectionTypesPerElementCommand).FullName,
						HelpUrl = string.Empty
					},
					new RevitCommand
					{
						AddSeparator = false,
						CommandName = nameof(ExportMaterialsPerLevelCommand),
						DisplayName = "Export materials per level",
						ToolTip = "Export materials per level",
						LongDescription = "Export materials per level",
						ToolTipFile = string.Empty,
						ImageName = "ExcelExport",
						ClassName = typeof(ExportMaterialsPerLevelCommand).FullName,
						HelpUrl = string.Empty
					},
					new RevitCommand
					{
						AddSeparator = false,
						CommandName = nameof(ExportAllCommand),
						DisplayName = "Export all quantities reports",
						ToolTip = "Export all quantities reports",
						LongDescription = "Export all quantities reports",
						ToolTipFile = string.Empty,
						ImageName = "ExcelExport",
						ClassName = typeof(ExportAllCommand).FullName,
						HelpUrl = string.Empty
					}
				}
			},
			{
				ItemKey.RBIMObjectsLibrary,
				new List<RevitCommand>
				{
					new RevitCommand
					{
						// The third single-entry list, and like the other two it sets AddSeparator
						// to true. Its ImageName "RbimObjectLibrary" is a separate literal. It
						// follows neither the ItemKey spelling RBIMObjectsLibrary nor the class
						// name, so renaming RbimObjectsLibraryCommand updates CommandName and
						// ClassName but leaves this image name as it is.
						AddSeparator = true,
						CommandName = nameof(RbimObjectsLibraryCommand),
						DisplayName = "RBIM Objects Library",
						ToolTip = "RBIM Objects Library",
						LongDescription = @"RBIM Objects Library",
						ToolTipFile = string.Empty,
						ImageName = "RbimObjectLibrary",
						ClassName = typeof(RbimObjectsLibraryCommand).FullName,
						HelpUrl = string.Empty
					}
				}
			},
			{
				ItemKey.RbimExport,
				new List<RevitCommand>
				{
					new RevitCommand
					{
						// Leads the RbimExport list. It sets AddSeparator to true, and so does the
						// last entry, SendToRbimCommand, while ConnectModelAndProjectCommand
						// between them sets it to false. The leader's ImageName "Export" is the
						// same string the Export list's leader uses, and both command entries here
						// use "ExcelExport". The leader's CommandName repeats its DisplayName,
						// "Export To RBIM", and is a literal with an empty ClassName, as with
						// every leader in this table.
						AddSeparator = true,
						CommandName = "Export To RBIM",
						DisplayName = "Export To RBIM",
						ToolTip = "Send data to RBIM platform.",
						LongDescription = string.Empty,
						ToolTipFile = string.Empty,
						ImageName = "Export",
						ClassName = string.Empty,
						HelpUrl = string.Empty
					},
					new RevitCommand
					{
						AddSeparator = false,
						CommandName = nameof(ConnectModelAndProjectCommand),
						DisplayName = "Connect to Project",
						ToolTip = "Connect Revit model and RBIM Project",
						LongDescription = "Connect Revit model and RBIM Project",
						ToolTipFile = string.Empty,
						ImageName = "ExcelExport",
						ClassName = typeof(ConnectModelAndProjectCommand).FullName,
						HelpUrl = string.Empty
					},
					new RevitCommand
					{
						AddSeparator = true,
						CommandName = nameof(SendToRbimCommand),
						DisplayName = "Send to RBIM",
						ToolTip = "Send data to RBIM platform",
						LongDescription = "Send data to RBIM platform",
						ToolTipFile = string.Empty,
						ImageName = "ExcelExport",
						ClassName = typeof(SendToRbimCommand).FullName,
						HelpUrl = string.Empty
					}
				}
			},
			{
				ItemKey.TcCalculation,
				new List<RevitCommand>
				{
					new RevitCommand
					{
						// Leads the TcCalculation list, which holds one command after it,
						// TransformationCapacityCommand. The leader sets AddSeparator to true and
						// the command sets it to false. Both use ImageName "ConnectionAnalysis",
						// the same string as the connection-analysis list. The leader's
						// LongDescription is empty, as it is for every class-less leader, while
						// the command entry repeats its tooltip text as its long description.
						AddSeparator = true,
						CommandName = "Transformation Capacity",
						DisplayName = "Transformation Capacity",
						ToolTip = "Transformation Capacity (TC) menu.",
						LongDescription = string.Empty,
						ToolTipFile = string.Empty,
						ImageName = "ConnectionAnalysis",
						ClassName = string.Empty,
						HelpUrl = string.Empty
					},
					new RevitCommand
					{
						AddSeparator = false,
						CommandName = nameof(TransformationCapacityCommand),
						DisplayName = "Calculate TC",
						ToolTip = "Calculate Transformation Capacity.",
						LongDescription = "Calculate Transformation Capacity.",
						ToolTipFile = string.Empty,
						ImageName = "ConnectionAnalysis",
						ClassName = typeof(TransformationCapacityCommand).FullName,
						HelpUrl = string.Empty
					}
				}
			},
			{
				ItemKey.Help,
				new List<RevitCommand>
				{
					new RevitCommand
					{
						// Leads the Help list, the last pair in the initializer. It holds one
						// command after the leader, UpgradeModelCommand. The leader sets
						// AddSeparator to true and the command sets it to false, and both reuse
						// ImageName "ConnectionAnalysis". HelpUrl and ToolTipFile are empty
						// strings on every entry in the table, this one included. Any code that
						// reads them gets string.Empty rather than null.
						AddSeparator = true,
						CommandName = "Help",
						DisplayName = "Help",
						ToolTip = "Help commands.",
						LongDescription = string.Empty,
						ToolTipFile = string.Empty,
						ImageName = "ConnectionAnalysis",
						ClassName = string.Empty,
						HelpUrl = string.Empty
					},
					new RevitCommand
					{
						AddSeparator = false,
						CommandName = nameof(UpgradeModelCommand),
						DisplayName = "Upgrade model",
						ToolTip = "Upgrade RBIM data to the latest version.",
						LongDescription = "Upgrade RBIM data to the latest version.",
						ToolTipFile = string.Empty,
						ImageName = "ConnectionAnalysis",
						ClassName = typeof(UpgradeModelCommand).FullName,
						HelpUrl = string.Empty
					}
				}
			}
		};
	}
}
