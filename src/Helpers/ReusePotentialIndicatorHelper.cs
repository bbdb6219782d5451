/*
 * Computes eight reuse-potential scores, R1 to R8, for one element of a building model and writes
 * them into its ReusePotentialIndicator. The inputs are the element's connections, whether its
 * type is load-bearing, its remaining lifecycle and its disassembly typology.
 * CalculateReuseIndicators runs the indicator methods in a fixed order. Most of them read the
 * element's ElementConnections map, which goes from connected element id to connection subtype
 * value, and look neighbours up in the rpElements dictionary by id. R6 caches the remaining
 * lifecycle on the element, with int.MinValue meaning not yet computed, so R7 can compute it on
 * demand for the element and its neighbours. Public helpers tally parallel and sequential
 * connections, and connection totals over chains of previous elements, by walking connections
 * recursively.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReversibleBIMModule.Helpers.Exceptions;
using RbmCommon.Models;

namespace ReversibleBIMModule.Helpers
{
    /// <summary>
    /// Holds the model data, the load-bearing type ids and the previous and following element maps
    /// given at construction. The element being scored and the full element map are passed into
    /// each indicator method.
    /// </summary>
    internal class ReusePotentialIndicatorHelper
    {
        private Dictionary<int, ReusePotentialElement> followingElements;
        /// <summary>
        /// Used by CalculatePreviousNumberOfAllConnections both as the list of elements to update
        /// and as the lookup table for their neighbours.
        /// </summary>
        private Dictionary<int, ReusePotentialElement> previousElements;
        /// <summary>
        /// Only the keys are consulted. An element whose TypeId is a key counts as load-bearing,
        /// which decides which R2 rule group applies.
        /// </summary>
        private Dictionary<int, string> loadbearingTypes;
        /// <summary>
        /// Passed to the selection and error-dialog calls made when R8 or R5 cannot be computed.
        /// </summary>
        private RevitModelData revitModelData;

        /// <summary>
        /// The dictionaries are kept by reference, so later changes the caller makes to them are
        /// seen here.
        /// </summary>
        public ReusePotentialIndicatorHelper(RevitModelData revitModelData, Dictionary<int, string> loadbearingTypes, Dictionary<int, ReusePotentialElement> followingElements, Dictionary<int, ReusePotentialElement> previousElements)
        {
            this.revitModelData = revitModelData;
            this.loadbearingTypes = loadbearingTypes;
            this.followingElements = followingElements;
            this.previousElements = previousElements;
        }

        /// <summary>
        /// Order matters here. R3 adds to the element's parallel and sequential counters, and R6
        /// runs before R7 so the element's own RemainingLifecycleValue is already set when R7
        /// compares lifecycles. An exception in any step leaves the indicators written so far in
        /// place and skips the later ones.
        /// </summary>
        internal void CalculateReuseIndicators(ref Dictionary<int, ReusePotentialElement> rpElements, ref ReusePotentialElement reusePotentialElement, int projectBuiltYear)
        {
            CalculateIndicatorRP1(ref reusePotentialElement);
            CalculateIndicatorRP2(ref rpElements, ref reusePotentialElement);
            CalculateIndicatorRP3(ref rpElements, ref reusePotentialElement);
            CalculateIndicatorRP4(ref reusePotentialElement);
            CalculateIndicatorRP5(ref reusePotentialElement);
            CalculateIndicatorRP6(ref reusePotentialElement, projectBuiltYear);
            CalculateIndicatorRP7(ref rpElements, ref reusePotentialElement, projectBuiltYear);
            CalculateIndicatorRP8(ref rpElements, ref reusePotentialElement);
        }

        /// <summary>
        /// Maps the typology to a fixed score: standard selective gives 0.4 and component based
        /// gives 0.9. Invalid selects the element and throws InvalidParameterValueException, and
        /// any other enum value throws NotSupportedException, so a new typology needs its own case
        /// here.
        /// </summary>
        private void CalculateIndicatorRP8(ref Dictionary<int, ReusePotentialElement> rpElements, ref ReusePotentialElement reusePotentialElement)
        {
            switch (reusePotentialElement.ElementBasicInfo.DisassemblyTypology)
            {
                case DisassemblyTypology.Invalid:
                    CommonRevitAPIMethods.SelectElements(this.revitModelData, new int[] { reusePotentialElement.ElementBasicInfo.ElementId });
                    throw new InvalidParameterValueException($"Please, define typology for element: {reusePotentialElement.ElementBasicInfo.ElementId} .");
                case DisassemblyTypology.StandartSelective:
                    reusePotentialElement.ReusePotentialIndicator.R8 = 0.4;
                    return;
                case DisassemblyTypology.ComponentBased:
                    reusePotentialElement.ReusePotentialIndicator.R8 = 0.9;
                    break;

                default:

                    throw new NotSupportedException($"New or unsupported disassembly typology value, {reusePotentialElement.ElementBasicInfo.DisassemblyTypology}");


            }




        }
        /// <summary>
        /// Starts the search with stop false, so neighbours that do not outlive the element are
        /// searched one level further.
        /// </summary>
        private void CalculateIndicatorRP7(ref Dictionary<int, ReusePotentialElement> rpElements, ref ReusePotentialElement reusePotentialElement, int projectBuiltYear)
        {

            reusePotentialElement.ReusePotentialIndicator.R7 = CalculateIndicatorRP7R(ref rpElements, ref reusePotentialElement, projectBuiltYear, false);
        }

        /// <summary>
        /// Compares remaining lifecycle with connected elements at the same or a later place in the
        /// sequence; neighbours with a lower SequenceNumber are ignored. The score starts at 0.9.
        /// It drops to 0.5 when a neighbour outlives this element by 1 to 8 years, and it is 0.3 as
        /// soon as one outlives it by more than 8. The lower of the current and nested results is
        /// kept.
        /// </summary>
        private double CalculateIndicatorRP7R(ref Dictionary<int, ReusePotentialElement> rpElements, ref ReusePotentialElement reusePotentialElement, int projectBuiltYear, bool stop)
        {
            int currentElementSequenceNumber = reusePotentialElement.SequenceNumber;
            bool hasNoUsefulLifeConnectedElements = true;
            // int.MinValue marks an element whose lifecycle has not been computed yet; RP6 fills
            // both RemainingLifecycleValue and R6.
            if (reusePotentialElement.ElementBasicInfo.RemainingLifecycleValue == int.MinValue)
            {
                CalculateIndicatorRP6(ref reusePotentialElement, projectBuiltYear);

            }
            double returnValue = 0.9;
            foreach (var connection in reusePotentialElement.ElementConnections)
            {
                // Every id in ElementConnections must be a key in rpElements, or the indexer
                // throws KeyNotFoundException.
                if (rpElements[connection.Key].SequenceNumber >= currentElementSequenceNumber)
                {
                    ReusePotentialElement connectedElement = rpElements[connection.Key];
                    if (connectedElement.ElementBasicInfo.RemainingLifecycleValue == int.MinValue)
                    {
                        CalculateIndicatorRP6(ref connectedElement, projectBuiltYear);
                    }
                    // Example: this element has 10 years left and the neighbour has 15, so diff is
                    // 5 and the score becomes 0.5. With 25 years left, diff is 15 and 0.3 is
                    // returned at once without looking at further connections.
                    int diff = connectedElement.ElementBasicInfo.RemainingLifecycleValue - reusePotentialElement.ElementBasicInfo.RemainingLifecycleValue;

                    if (diff > 8)
                    {
                        return 0.3;
                    }
                    else if (diff > 0 && diff <= 8)
                    {
                        // Once a neighbour in the 1 to 8 range has been seen, later neighbours
                        // that do not outlive this element no longer reset the score to 0.9.
                        hasNoUsefulLifeConnectedElements = false;

                        returnValue = 0.5;
                    }
                    else
                    {
                        // diff is at most 0 here, so the second test always holds. While the flag
                        // is still true, this resets returnValue to 0.9 before the nested result
                        // is folded in.
                        if (hasNoUsefulLifeConnectedElements && connectedElement.ElementBasicInfo.RemainingLifecycleValue <= reusePotentialElement.ElementBasicInfo.RemainingLifecycleValue)
                        {
                            returnValue = 0.9;
                        }
                        if (!stop)
                        {
                            // The nested call runs with stop true. It scans the neighbour's own
                            // later-sequenced connections but does not recurse again, which keeps
                            // the search two levels deep.
                            double computedReusePotential = CalculateIndicatorRP7R(ref rpElements, ref connectedElement, projectBuiltYear, true);
                            if(returnValue > computedReusePotential)
                            {
                                returnValue = computedReusePotential;
                            }
                        }
                        // Only a nested result of 0.3 can bring the score below 0.35. So this
                        // returns 0.3 when a neighbour's own later neighbour outlives that
                        // neighbour by more than 8 years.
                        if(returnValue < 0.35)
                        {
                            return 0.3;
                        }
                    }
                }
            }
            return returnValue;
        }
        /// <summary>
        /// Remaining life is TechnicalLifecycle minus the years elapsed since the renovation year,
        /// or since projectBuiltYear when RenovationYear is 0. DateTime.Now is read, so the same
        /// model scores differently once the calendar year changes.
        /// </summary>
        private void CalculateIndicatorRP6(ref ReusePotentialElement reusePotentialElement, int projectBuiltYear)
        {
            // Skips the work once the value is cached. When the cache was filled by an earlier
            // call here, including one made from R7 for a neighbour, R6 was written at that time.
            if (reusePotentialElement.ElementBasicInfo.RemainingLifecycleValue != int.MinValue)
                return;
            int remainingLifeCycle = 0;
            if (reusePotentialElement.ElementBasicInfo.RenovationYear != 0)
            {
                remainingLifeCycle = reusePotentialElement.ElementBasicInfo.Material.TechnicalLifecycle - DateTime.Now.Year + reusePotentialElement.ElementBasicInfo.RenovationYear;
            }
            else
            {
                remainingLifeCycle = reusePotentialElement.ElementBasicInfo.Material.TechnicalLifecycle - DateTime.Now.Year + projectBuiltYear;
            }

            reusePotentialElement.ElementBasicInfo.RemainingLifecycleValue = remainingLifeCycle;

            // Example: a 50-year technical lifecycle on an element built 35 years ago leaves 15,
            // which scores 0.7. Exactly 20 also scores 0.7, because the top band needs more than
            // 20. Zero or negative remaining life falls to the default of 0.1.
            switch (remainingLifeCycle)
            {
                case var tempBaseValue when tempBaseValue > 20:
                    reusePotentialElement.ReusePotentialIndicator.R6 = 0.9;
                    return;
                case var tempBaseValue when tempBaseValue > 10 && tempBaseValue <= 20:
                    reusePotentialElement.ReusePotentialIndicator.R6 = 0.7;
                    return;
                case var tempBaseValue when tempBaseValue > 5 && tempBaseValue <= 10:
                    reusePotentialElement.ReusePotentialIndicator.R6 = 0.4;
                    return;
                case var tempBaseValue when tempBaseValue > 0 && tempBaseValue <= 5:
                    reusePotentialElement.ReusePotentialIndicator.R6 = 0.2;
                    return;

                default:
                    reusePotentialElement.ReusePotentialIndicator.R6 = 0.1;
                    return;
            }

        }

        /// <summary>
        /// Only the number of direct connections is scored: up to 5 gives 0.9, 6 to 12 gives 0.6,
        /// 13 to 16 gives 0.3 and more than 16 gives 0.1. A count of 0 lands in the first band.
        /// </summary>
        private void CalculateIndicatorRP1(ref ReusePotentialElement reusePotentialElement)
        {

            int totalConnectionNumber = reusePotentialElement.ElementConnections.Count;
            switch (totalConnectionNumber)
            {
                case var tempBaseValue when tempBaseValue <= 5:
                    reusePotentialElement.ReusePotentialIndicator.R1 = 0.9;
                    return;

                case var tempBaseValue when tempBaseValue >= 6 && tempBaseValue <= 12:
                    reusePotentialElement.ReusePotentialIndicator.R1 = 0.6;
                    return;

                case var tempBaseValue when tempBaseValue >= 13 && tempBaseValue <= 16:
                    reusePotentialElement.ReusePotentialIndicator.R1 = 0.3;
                    return;

                case var tempBaseValue when tempBaseValue > 16:
                    reusePotentialElement.ReusePotentialIndicator.R1 = 0.1;
                    return;

                default:
                    reusePotentialElement.ReusePotentialIndicator.R1 = 0;
                    break;
            }

        }
        /// <summary>
        /// R2 is worked out entirely in CalculateRule2Score.
        /// </summary>
        private void CalculateIndicatorRP2(ref Dictionary<int, ReusePotentialElement> rpElements, ref ReusePotentialElement reusePotentialElement)
        {

            CalculateRule2Score(ref rpElements, ref reusePotentialElement);

        }

        /// <summary>
        /// Each connection is classified by the InGroup flag of the element at its other end: true
        /// counts as parallel, and false counts as sequential. The counters are incremented on top
        /// of whatever the element already holds, so counts from AnalyseDirectElementConnections or
        /// an earlier run on the same element are included in the ratio.
        /// </summary>
        private void CalculateIndicatorRP3(ref Dictionary<int, ReusePotentialElement> reusePotentialElements, ref ReusePotentialElement reusePotentialElement)
        {

            foreach (var connection in reusePotentialElement.ElementConnections)
            {
                if (reusePotentialElements[connection.Key].InGroup == true)
                {
                    reusePotentialElement.NumberOfParallelConnections++;
                }
                else
                {
                    reusePotentialElement.NumberOfSequentConnections++;
                }
            }
            reusePotentialElement.ReusePotentialIndicator.R3 = GetRP3Score(reusePotentialElement.NumberOfParallelConnections, reusePotentialElement.NumberOfSequentConnections);

        }

        public void CalculateConnectivityForRP3()
        {
        }
        /// <summary>
        /// Scores the share of parallel connections. Example: 3 parallel and 1 sequential give
        /// 0.75, which is below 0.8 and scores 0.6. No connections at all scores 0.1 before any
        /// division takes place.
        /// </summary>
        private double GetRP3Score(int parallel, int sequential)
        {
            int totalConnections = parallel + sequential;

            if (totalConnections == 0) { return 0.1; }
            double percentage = (double)parallel / totalConnections;

            if (percentage >= 0.8) { return 0.9; }
            if (percentage >= 0.5) { return 0.6; }
            if (percentage >= 0.25) { return 0.3; }

            return 0.1;




        }
        /// <summary>
        /// Sets the total to the direct connection count and tallies parallel and sequential
        /// neighbours by the same InGroup test as R3. It adds to the existing counters rather than
        /// resetting them.
        /// </summary>
        public void AnalyseDirectElementConnections(ref Dictionary<int, ReusePotentialElement> reusePotentialElements, ReusePotentialElement reusePotentialElement)
        {
            reusePotentialElement.TotalNumberOfAllConnections = reusePotentialElement.ElementConnections.Count;
            foreach (var connection in reusePotentialElement.ElementConnections)
            {
                if (reusePotentialElements[connection.Key].InGroup == true)
                {
                    reusePotentialElement.NumberOfParallelConnections++;
                }
                else
                {
                    reusePotentialElement.NumberOfSequentConnections++;
                }

            }
        }


        /// <summary>
        /// Sums, for each direct neighbour, the counters of that neighbour and of every element
        /// reachable from it. Index 0 holds parallel and index 1 holds sequential. The element's
        /// own counters are not included.
        /// </summary>
        private int[] AnalyseHiddenElementConnections(ref Dictionary<int, ReusePotentialElement> reusePotentialElements, ReusePotentialElement reusePotentialElement)
        {
            ReusePotentialElement connectedRpElement;
            int[] connectionNumbers = new int[2];
            foreach (var connection in reusePotentialElement.ElementConnections)
            {
                connectedRpElement = reusePotentialElements[connection.Key];
                int[] tempConnectionNumbersPerElement = GetAllHiddenConnectionsForAnElement(ref reusePotentialElements, connectedRpElement);
                connectionNumbers[0] = connectionNumbers[0] + tempConnectionNumbersPerElement[0];
                connectionNumbers[1] = connectionNumbers[1] + tempConnectionNumbersPerElement[1];

            }
            return connectionNumbers;
        }

        /// <summary>
        /// A depth-first sum of the stored counters of this element and of everything reachable
        /// through ElementConnections. The walk keeps no record of visited elements, so it relies
        /// on the connections forming no cycle. An element reachable along two paths is counted
        /// once per path.
        /// </summary>
        private int[] GetAllHiddenConnectionsForAnElement(ref Dictionary<int, ReusePotentialElement> reusePotentialElements, ReusePotentialElement reusePotentialElement)
        {
            ReusePotentialElement connectedRpElement;
            int[] connectionNumbers = new int[2];
            int[] tempConnectionNumbersPerElement = new int[2];

            connectionNumbers[0] = reusePotentialElement.NumberOfParallelConnections;
            connectionNumbers[1] = reusePotentialElement.NumberOfSequentConnections;

            foreach (var connection in reusePotentialElement.ElementConnections)
            {
                connectedRpElement = reusePotentialElements[connection.Key];
                tempConnectionNumbersPerElement = GetAllHiddenConnectionsForAnElement(ref reusePotentialElements, connectedRpElement);
                connectionNumbers[0] = connectionNumbers[0] + tempConnectionNumbersPerElement[0];
                connectionNumbers[1] = connectionNumbers[1] + tempConnectionNumbersPerElement[1];
            }
            return connectionNumbers;
        }

        /// <summary>
        /// Scores the connections by subtype. A subtype found in SpecialConnectionTypes ends the
        /// scan at once with R4 set to 0.2. Otherwise each subtype clears a flag for its risk group
        /// and adds to a weighted mean of GetConnectionScore, weighted by GetImpactFactor. The
        /// flags replace that mean only when a subtype from 250 to 262 is present.
        /// </summary>
        private void CalculateIndicatorRP4(ref ReusePotentialElement reusePotentialElement)
        {

            double connectionSum = 0;
            double totalImpactFactorSum = 0;
            var impactFactor = 1.0;

            // rule44Counter counts subtype 201 and rule55Counter counts subtype 251. Together they
            // detect an element whose connections are all 201 or 251.
            var rule44Counter = 0;
            var rule55Counter = 0;
            #region Rule 2.1 conditions init
            // Each flag starts true and is cleared when a connection of its subtype is seen, so
            // true means that subtype is absent.
            var hasNoVerticalLowRisk = true;
            var hasNoHorizontalLowRisk = true;
            var hasNoVerticalModerateRisk = true;
            var hasNoHorizontalModerateRisk = true;
            var hasNoWetAndModerateRisk = true;
            var hasNoWetAndLowRisk = true;
            var hasNoVerticalHighRisk = true;
            var hasNoHorizontalHighRisk = true;
            var hasNoSpecialHighRisk = true;
            var hasNoSpecialModerateRisk = true;
            var hasNoLoadbearingHighRisk = true;
            var hasNoLoadbearingModerateRisk = true;
            var hasNoAdditionalConnections = true;
            #endregion
            foreach (var connection in reusePotentialElement.ElementConnections)
            {
                // This check runs before the switch, so a special subtype returns 0.2 even if it
                // has no case below. The weighted mean is then never used for that element.
                if (ConnectionSubtypeRPIndicatorStats.SpecialConnectionTypes.ContainsKey(connection.Value))
                {
                    reusePotentialElement.ReusePotentialIndicator.HasD3D4Connection = true;
                    reusePotentialElement.ReusePotentialIndicator.R4 = 0.2;
                    return;

                }
                switch (connection.Value)
                {
                    #region CaseDeclarations
                    // These subtypes clear no flag but still count toward the weighted mean below.
                    case -2:
                    case -1:
                    case 200:
                        break;
                    case 201:
                        hasNoHorizontalHighRisk = false;
                        ++rule44Counter;
                        break;
                    case 202:
                        hasNoVerticalHighRisk = false;
                        break;
                    case 203:
                        hasNoLoadbearingHighRisk = false;
                        break;
                    case 204:
                        hasNoLoadbearingModerateRisk = false;
                        break;
                    case 205:
                        hasNoHorizontalLowRisk = false;
                        break;
                    case 206:
                        hasNoHorizontalModerateRisk = false;
                        break;
                    case 207:
                        hasNoVerticalLowRisk = false;
                        break;
                    case 208:
                        hasNoVerticalModerateRisk = false;
                        break;
                    case 209:
                        hasNoWetAndLowRisk = false;
                        break;
                    case 210:
                        hasNoWetAndModerateRisk = false;
                        break;
                    case 211:
                        hasNoSpecialModerateRisk = false;
                        break;
                    case 212:
                        hasNoSpecialHighRisk = false;
                        break;
                    case 251:
                        hasNoAdditionalConnections = false;
                        ++rule55Counter;
                        break;
                    case 250:
                    case 252:
                    case 253:
                    case 254:
                    case 255:
                    case 256:
                    case 257:
                    case 258:
                    case 259:
                    case 260:
                    case 261:
                    case 262:
                        hasNoAdditionalConnections = false;
                        break;
                    #endregion
                    // Any subtype without a case stops the whole calculation, so a new
                    // ConnectionSubType value needs a case here before R4 can score it.
                    default: throw new Exception("Missing calculation for " + (ConnectionSubType)connection.Value);


                }
                // Example: if two connections score 0.8 and 0.4 with impact factors 1 and 3, the
                // final mean is (0.8 + 1.2) / 4 = 0.5, unless a flag rule overrides it.
                impactFactor = ConnectionSubtypeRPIndicatorStats.GetImpactFactor(connection.Value);
                totalImpactFactorSum += impactFactor;
                connectionSum += ConnectionSubtypeRPIndicatorStats.GetConnectionScore(connection.Value) * impactFactor;

            }
            // Overwrites the flag from the loop result: it is true only when subtype 211 or 212
            // was seen.
            reusePotentialElement.ReusePotentialIndicator.HasD3D4Connection = !hasNoSpecialModerateRisk || !hasNoSpecialHighRisk;
            if (!hasNoAdditionalConnections)
            {
                // Example: connections 201, 251 and 251 give counters of 1 and 2, which add up to
                // the 3 connections, so R4 is 0.7. Adding a 200 connection breaks the equality,
                // and scoring moves on to the flag checks.
                if (rule55Counter > 0 && rule44Counter + rule55Counter == reusePotentialElement.ElementConnections.Count)
                {
                    reusePotentialElement.ReusePotentialIndicator.R4 = 0.7;
                    return;

                }
                // No special and no wet subtypes. With neither 207 nor 208, the result is 0.5 if
                // any of 201 to 206 is present and 0.6 otherwise; with 207 or 208 it is 0.4.
                // Either way this block returns.
                if (hasNoSpecialHighRisk && hasNoSpecialModerateRisk && hasNoWetAndModerateRisk && hasNoWetAndLowRisk)
                {
                    if (hasNoVerticalModerateRisk && hasNoVerticalLowRisk)
                    {
                        if (!hasNoHorizontalModerateRisk || !hasNoHorizontalLowRisk || !hasNoLoadbearingModerateRisk || !hasNoLoadbearingHighRisk || !hasNoVerticalHighRisk || !hasNoHorizontalHighRisk)
                        {

                            reusePotentialElement.ReusePotentialIndicator.R4 = 0.5;
                            return;
                        }
                        reusePotentialElement.ReusePotentialIndicator.R4 = 0.6;
                        return;
                    }
                    if (!hasNoVerticalModerateRisk || !hasNoVerticalLowRisk)
                    {
                        reusePotentialElement.ReusePotentialIndicator.R4 = 0.4;
                        return;
                    }

                }
                if (hasNoSpecialHighRisk && hasNoSpecialModerateRisk && hasNoWetAndModerateRisk && hasNoWetAndLowRisk && hasNoVerticalModerateRisk)
                {
                    reusePotentialElement.ReusePotentialIndicator.R4 = 0.5;
                    return;
                }
                // Reaching here means 209, 210, 211 or 212 was seen. With no special subtype and
                // no 210, subtype 209 must be present, which gives 0.3.
                if (hasNoSpecialHighRisk && hasNoSpecialModerateRisk && hasNoWetAndModerateRisk)
                {
                    if (!hasNoWetAndLowRisk)
                    {
                        reusePotentialElement.ReusePotentialIndicator.R4 = 0.3;
                        return;
                    }
                    reusePotentialElement.ReusePotentialIndicator.R4 = 0.4;
                    return;
                }
                // With no special subtype, reaching here means 210 was seen, which gives 0.2.
                if (hasNoSpecialHighRisk && hasNoSpecialModerateRisk)
                {
                    if (!hasNoWetAndModerateRisk)
                    {
                        reusePotentialElement.ReusePotentialIndicator.R4 = 0.2;
                        return;
                    }
                    reusePotentialElement.ReusePotentialIndicator.R4 = 0.1;
                    return;
                }
            }
            // Reached when no subtype from 250 to 262 was seen, or when 211 or 212 was seen
            // alongside one. With no connections both sums are 0, and the double division yields
            // NaN.
            reusePotentialElement.ReusePotentialIndicator.R4 = connectionSum / totalImpactFactorSum;
        }

        /// <summary>
        /// Scores the highest connection subtype value of the element, so its worst connection
        /// decides R5. A hazardous connection counts as its non-hazardous equivalent.
        /// </summary>
        private void CalculateIndicatorRP5(ref ReusePotentialElement reusePotentialElement)
        {

            // Example: mapped subtypes 200, 205 and 209 give a maximum of 209, so R5 is 0.4.
            var maxConnectionInElement = 0;
            try
            {
                // Max throws InvalidOperationException on an element without connections. The
                // catch also takes any exception from the mapper; it selects the element, shows an
                // error dialog and rethrows the original exception.
                maxConnectionInElement = reusePotentialElement.ElementConnections.Values.Max(x => (int)ConnectionSubTypeMapper.GetEquivalentNonHazardousConnection((ConnectionSubType)x));
            }
            catch (Exception)
            {

                CommonRevitAPIMethods.SelectElements(this.revitModelData, new int[] { reusePotentialElement.ElementId }); ;
                MessageHelper.ShowError(this.revitModelData.RevitWindowHandle, $"Element has no connections!\nCan't calculate RP(c2)!\nElement ID: {reusePotentialElement.ElementId}");
                throw;
            }
            // Values with no case, such as 250 and above after mapping, leave R5 unchanged.
            // Because the maximum is used, a single such connection is enough to skip every case.
            switch (maxConnectionInElement)
            {
                case -2:
                case -1:
                case 200:
                case 201:
                case 202:
                case 203:
                case 204:
                    reusePotentialElement.ReusePotentialIndicator.R5 = 0.9;
                    return;
                case 205:
                case 206:
                case 207:
                case 208:
                    reusePotentialElement.ReusePotentialIndicator.R5 = 0.6;
                    return;
                case 209:
                    reusePotentialElement.ReusePotentialIndicator.R5 = 0.4;
                    return;
                case 210:
                    reusePotentialElement.ReusePotentialIndicator.R5 = 0.3;
                    return;
                case 211:
                case 212:
                    reusePotentialElement.ReusePotentialIndicator.R5 = 0.1;
                    return;

            }

        }


        /// <summary>
        /// For each entry of previousElements, writes into the matching element of allElements its
        /// direct connection count plus the hidden count. Keys of previousElements must exist in
        /// allElements, and their neighbours must exist in previousElements.
        /// </summary>
        public void CalculatePreviousNumberOfAllConnections(ref Dictionary<int, ReusePotentialElement> allElements)
        {
            foreach (var element in previousElements)
            {
                allElements[element.Key].TotalNumberOfAllConnections = element.Value.ElementConnections.Count;
                // The hidden count reads neighbours' TotalNumberOfAllConnections as stored at this
                // moment. When allElements and previousElements hold the same objects, totals
                // written in earlier iterations feed into later ones.
                var hiddenParentElementConnections = AnalyseHiddenElementConnections2(ref previousElements, element.Value);


                allElements[element.Key].TotalNumberOfAllConnections += hiddenParentElementConnections;
            }


        }
        /// <summary>
        /// Sums, for each direct neighbour, its stored total plus the totals of everything
        /// reachable from it. The element's own total is not included.
        /// </summary>
        private int AnalyseHiddenElementConnections2(ref Dictionary<int, ReusePotentialElement> reusePotentialElements, ReusePotentialElement reusePotentialElement)
        {
            ReusePotentialElement connectedRpElement;
            int connectionNumbers = 0;
            foreach (var connection in reusePotentialElement.ElementConnections)
            {
                connectedRpElement = reusePotentialElements[connection.Key];
                int tempConnectionNumbersPerElement = GetAllHiddenConnectionsForAnElement2(ref reusePotentialElements, connectedRpElement);
                connectionNumbers = connectionNumbers + tempConnectionNumbersPerElement;

            }
            return connectionNumbers;
        }

        /// <summary>
        /// Example: A connects to B, B to C, and C has no connections, with stored totals 1, 1 and
        /// 0. For B this returns 1 plus 0 for C, so A's total becomes 1 + 1 = 2. Like the array
        /// version, the walk relies on the connections forming no cycle.
        /// </summary>
        private int GetAllHiddenConnectionsForAnElement2(ref Dictionary<int, ReusePotentialElement> reusePotentialElements, ReusePotentialElement reusePotentialElement)
        {
            ReusePotentialElement connectedRpElement;
            int connectionNumbers = 0;
            int tempConnectionNumbersPerElement = 0;

            connectionNumbers = reusePotentialElement.TotalNumberOfAllConnections;

            foreach (var connection in reusePotentialElement.ElementConnections)
            {
                connectedRpElement = reusePotentialElements[connection.Key];
                tempConnectionNumbersPerElement = GetAllHiddenConnectionsForAnElement2(ref reusePotentialElements, connectedRpElement);
                connectionNumbers = connectionNumbers + tempConnectionNumbersPerElement;
            }
            return connectionNumbers;
        }

        /// <summary>
        /// Rule 1 covers non-load-bearing elements that fail rule 2, so exactly one of rules 1, 2
        /// and 3 holds for any element.
        /// </summary>
        private bool Rule1IndicatorRp2(ref Dictionary<int, ReusePotentialElement> reusePotentialElements, ref ReusePotentialElement reusePotentialElement)
        {
            if (loadbearingTypes.ContainsKey(reusePotentialElement.TypeId))
            {
                return false;
            }
            return !Rule2IndicatorRp2(ref reusePotentialElements, ref reusePotentialElement);







        }
        /// <summary>
        /// True for a non-load-bearing element whose connections are all subtypes 200, 201, 204,
        /// 205 or 206; the loop breaks at the first other subtype, so the counter falls short. An
        /// element with no connections passes, since 0 equals 0.
        /// </summary>
        private bool Rule2IndicatorRp2(ref Dictionary<int, ReusePotentialElement> reusePotentialElements, ref ReusePotentialElement reusePotentialElement)
        {
            if (loadbearingTypes.ContainsKey(reusePotentialElement.TypeId))
            {
                return false;
            }
            var counter = 0;

            foreach (var connection in reusePotentialElement.ElementConnections)
            {
                if (connection.Value != 200 && connection.Value != 201 && connection.Value != 204 && connection.Value != 205 && connection.Value != 206)
                {
                    break;
                }
                counter++;
            }
            return counter == reusePotentialElement.ElementConnections.Count;


        }
        private int GetRule2DirectConnectionNumber(ref Dictionary<int, ReusePotentialElement> reusePotentialElements, ref ReusePotentialElement reusePotentialElement)
        {

            return reusePotentialElement.ElementConnections.Count;

        }
        /// <summary>
        /// Like rule 2 but stricter. Every neighbour must be non-intermediary and have a sequence
        /// number no lower than this element's, and subtype 200 is not accepted.
        /// </summary>
        private bool Rule2bIndicatorRp2(ref Dictionary<int, ReusePotentialElement> reusePotentialElements, ref ReusePotentialElement reusePotentialElement)
        {
            if (loadbearingTypes.ContainsKey(reusePotentialElement.TypeId))
            {
                return false;
            }
            ReusePotentialElement connectedElement;
            var counter = 0;

            foreach (var connection in reusePotentialElement.ElementConnections)
            {
                connectedElement = reusePotentialElements[connection.Key];


                if (connectedElement.ElementBasicInfo.IsIntermediary)
                {
                    break;
                }

                if (connectedElement.SequenceNumber < reusePotentialElement.SequenceNumber)
                {
                    break;
                }

                if (connection.Value != 201 && connection.Value != 204 && connection.Value != 205 && connection.Value != 206)
                {
                    break;
                }
                counter++;
            }
            return counter == reusePotentialElement.ElementConnections.Count;


        }
        /// <summary>
        /// Counts the element's direct connections plus each neighbour's direct connections.
        /// Example: 2 connections to neighbours having 3 and 4 give 9.
        /// </summary>
        private int GetRule2bDirectConnectionNumber(ref Dictionary<int, ReusePotentialElement> reusePotentialElements, ref ReusePotentialElement reusePotentialElement)
        {
            ReusePotentialElement connectedElement;

            var count = reusePotentialElement.ElementConnections.Count;

            foreach (var connection in reusePotentialElement.ElementConnections)
            {
                connectedElement = reusePotentialElements[connection.Key];

                count += connectedElement.ElementConnections.Count;

            }
            return count;


        }

        /// <summary>
        /// Rule 3 is simply membership of TypeId in loadbearingTypes.
        /// </summary>
        private bool Rule3IndicatorRp2(ref Dictionary<int, ReusePotentialElement> reusePotentialElements, ref ReusePotentialElement reusePotentialElement)
        {
            if (loadbearingTypes.ContainsKey(reusePotentialElement.TypeId))
            {
                return true;
            }
            return false;




        }

        /// <summary>
        /// Uses the same two-level count as GetRule2bDirectConnectionNumber.
        /// </summary>
        private int GetRule3DirectConnectionNumber(ref Dictionary<int, ReusePotentialElement> reusePotentialElements, ref ReusePotentialElement reusePotentialElement)
        {
            ReusePotentialElement connectedElement;

            var count = reusePotentialElement.ElementConnections.Count;

            foreach (var connection in reusePotentialElement.ElementConnections)
            {
                connectedElement = reusePotentialElements[connection.Key];

                count += connectedElement.ElementConnections.Count;

            }
            return count;

        }

        /// <summary>
        /// Scores R2 from the rule group and the direct connection count, in bands of up to 6, 7 to
        /// 12 and more than 12. The checks run in order: rule 2, then rule 3, then rule 2's larger
        /// bands, then rule 1, and the first matching branch returns. For rule 3 the subtypes also
        /// matter: all below 209 scores best, 209 or 210 scores in the middle, and 211 or 212
        /// scores lowest.
        /// </summary>
        private void CalculateRule2Score(ref Dictionary<int, ReusePotentialElement> reusePotentialElements, ref ReusePotentialElement reusePotentialElement)
        {
            var connectionTypes = reusePotentialElement.ElementConnections.Values.ToList();


            var directConnectionNumber = reusePotentialElement.ElementConnections.Count;

            var isInRule2 = Rule2IndicatorRp2(ref reusePotentialElements, ref reusePotentialElement);

            // A non-load-bearing element with no connections passes rule 2 and scores 0.9 here.
            if (isInRule2 && reusePotentialElement.ElementConnections.Count <= 6)
            {
                reusePotentialElement.ReusePotentialIndicator.R2 = 0.9;
                return;
            }
            var isInRule3 = Rule3IndicatorRp2(ref reusePotentialElements, ref reusePotentialElement);

            // TrueForAll is true for an empty list, so a load-bearing element with no connections
            // scores 0.9 below.
            var allConnectionsLess209 = (connectionTypes.TrueForAll(connection => connection < 209));

            // Example: a load-bearing element with 4 connections of subtypes 200 and 205 scores
            // 0.9. If one of them were 209 instead, it would fall through to the later block that
            // checks for 209 and 210 and score 0.4.
            if (isInRule3 && directConnectionNumber <= 6)
            {
                if (allConnectionsLess209 == true)
                {
                    reusePotentialElement.ReusePotentialIndicator.R2 = 0.9;
                    return;
                }

            }

            if (isInRule3 && directConnectionNumber > 6 && directConnectionNumber <= 12)
            {
                if (allConnectionsLess209 == true)
                {
                    reusePotentialElement.ReusePotentialIndicator.R2 = 0.7;
                    return;
                }
                if (connectionTypes.Any(connection => connection == 209 || connection == 210))
                {
                    reusePotentialElement.ReusePotentialIndicator.R2 = 0.4;
                    return;

                }
                if (connectionTypes.Any(connection => connection == 211 || connection == 212))
                {
                    reusePotentialElement.ReusePotentialIndicator.R2 = 0.2;
                    return;

                }
            }

            if (isInRule3 && directConnectionNumber > 12)
            {
                if (allConnectionsLess209 == true)
                {
                    reusePotentialElement.ReusePotentialIndicator.R2 = 0.5;
                    return;
                }
                if (connectionTypes.Any(connection => connection == 209 || connection == 210))
                {
                    reusePotentialElement.ReusePotentialIndicator.R2 = 0.3;
                    return;
                }
                if (connectionTypes.Any(connection => connection == 211 || connection == 212))
                {
                    reusePotentialElement.ReusePotentialIndicator.R2 = 0.2;
                    return;

                }
            }

            // Reached by rule 3 elements whose subtypes are not all below 209. With more than 6
            // connections, it is reached only when none of 209 to 212 is present either, for
            // example a mix of 200 and 250.
            var allConnectionsMoreThan210 = (connectionTypes.TrueForAll(connection => connection > 210));

            if (isInRule3 && directConnectionNumber <= 6)
            {
                if (allConnectionsMoreThan210 == true)
                {
                    reusePotentialElement.ReusePotentialIndicator.R2 = 0.2;
                    return;
                }
                if (connectionTypes.Any(connection => connection == 209 || connection == 210))
                {
                    reusePotentialElement.ReusePotentialIndicator.R2 = 0.4;
                    return;
                }
                if (connectionTypes.Any(connection => connection == 211 || connection == 212))
                {
                    reusePotentialElement.ReusePotentialIndicator.R2 = 0.2;
                    return;
                }
            }

            // With more than 6 connections, a set of subtypes all above 210 scores 0.2.
            if (isInRule3 && directConnectionNumber > 6)
            {
                if (allConnectionsMoreThan210 == true)
                {
                    reusePotentialElement.ReusePotentialIndicator.R2 = 0.2;
                    return;
                }
                if (connectionTypes.Any(connection => connection == 209 || connection == 210))
                {
                    reusePotentialElement.ReusePotentialIndicator.R2 = 0.3;
                    return;

                }
            }
            // Rule 2 elements with up to 6 connections have already returned at the top, so only
            // the larger bands remain.
            if (isInRule2 && directConnectionNumber > 6 && directConnectionNumber <= 12)
            {
                reusePotentialElement.ReusePotentialIndicator.R2 = 0.7;
                return;

            }
            if (isInRule2 && directConnectionNumber > 12)
            {
                reusePotentialElement.ReusePotentialIndicator.R2 = 0.5;
                return;

            }
            var isInRule1 = Rule1IndicatorRp2(ref reusePotentialElements, ref reusePotentialElement);

            // Example: a non-load-bearing element with 5 connections including a 209 fails rule 2
            // and scores 0.4 here; with a 211 among them it scores 0.2.
            if (isInRule1 && directConnectionNumber <= 6)
            {
                if (connectionTypes.TrueForAll(connection => connection < 211))
                {
                    reusePotentialElement.ReusePotentialIndicator.R2 = 0.4;
                    return;
                }
                reusePotentialElement.ReusePotentialIndicator.R2 = 0.2;
                return;
            }

            if (isInRule1 && directConnectionNumber > 6 && directConnectionNumber <= 12)
            {
                if (connectionTypes.TrueForAll(connection => connection < 211))
                {
                    reusePotentialElement.ReusePotentialIndicator.R2 = 0.3;
                    return;
                }
                reusePotentialElement.ReusePotentialIndicator.R2 = 0.2;
                return;
            }

            if (isInRule1 && directConnectionNumber > 12)
            {
                reusePotentialElement.ReusePotentialIndicator.R2 = 0.2;
                return;
            }

            // Reached only by a load-bearing element whose subtypes match none of the rule 3
            // branches, such as 200 mixed with 250. The value 1000 lies outside the 0.1 to 0.9
            // range of every other R2 score.
            reusePotentialElement.ReusePotentialIndicator.R2 = 1000;



        }

    }
}
