// Stand-in for Revit's API (RevitAPI.dll): FilteredElementCollector and the element filters the
// add-in uses, all computed on the document's elements.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Collects a document's elements (or those of a given id set that exist) in ascending id order.
    /// Every Of*/Where* call narrows this collector and returns it; the result is computed afresh on
    /// every terminal call or enumeration.
    /// </summary>
    public class FilteredElementCollector : IEnumerable<Element>
    {
        private readonly Document document;
        private readonly HashSet<int> idSet;
        private readonly List<Func<Element, bool>> conditions = new List<Func<Element, bool>>();

        public FilteredElementCollector(Document document)
        {
            this.document = document ?? throw new ArgumentNullException(nameof(document));
        }

        /// <summary>Searches only the given ids; ids not in the document are dropped. An empty set throws, as in Revit.</summary>
        public FilteredElementCollector(Document document, ICollection<ElementId> elementIds)
            : this(document)
        {
            if (elementIds is null)
            {
                throw new ArgumentNullException(nameof(elementIds));
            }
            if (elementIds.Count == 0)
            {
                throw new ArgumentException("The input element id collection is empty.", nameof(elementIds));
            }
            idSet = new HashSet<int>(elementIds.Where(x => x is not null).Select(x => x.IntegerValue));
        }

        public FilteredElementCollector WherePasses(ElementFilter filter)
        {
            if (filter is null)
            {
                throw new ArgumentNullException(nameof(filter));
            }
            conditions.Add(filter.Passes);
            return this;
        }

        /// <summary>Keeps elements of that class or a class derived from it.</summary>
        public FilteredElementCollector OfClass(Type type)
        {
            return WherePasses(new ElementClassFilter(type));
        }

        public FilteredElementCollector OfCategory(BuiltInCategory category)
        {
            return WherePasses(new ElementCategoryFilter(category));
        }

        public FilteredElementCollector OfCategoryId(ElementId categoryId)
        {
            conditions.Add(x => x.Category is not null && x.Category.Id == categoryId);
            return this;
        }

        public FilteredElementCollector WhereElementIsElementType()
        {
            conditions.Add(x => x is ElementType);
            return this;
        }

        public FilteredElementCollector WhereElementIsNotElementType()
        {
            conditions.Add(x => !(x is ElementType));
            return this;
        }

        /// <summary>Every element of the stand-in is view independent.</summary>
        public FilteredElementCollector WhereElementIsViewIndependent()
        {
            return this;
        }

        public IList<Element> ToElements()
        {
            return Collect().ToList();
        }

        /// <summary>A new, mutable collection of the ids.</summary>
        public ICollection<ElementId> ToElementIds()
        {
            return Collect().Select(x => x.Id).ToList();
        }

        public int GetElementCount()
        {
            return Collect().Count();
        }

        /// <summary>The first element, or null when none passes.</summary>
        public Element FirstElement()
        {
            return Collect().FirstOrDefault();
        }

        /// <summary>The first element's id, or InvalidElementId when none passes.</summary>
        public ElementId FirstElementId()
        {
            return Collect().FirstOrDefault()?.Id ?? ElementId.InvalidElementId;
        }

        public IEnumerator<Element> GetEnumerator()
        {
            return Collect().ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private IEnumerable<Element> Collect()
        {
            IEnumerable<Element> elements = document.AllElements.ToList();
            if (idSet is not null)
            {
                elements = elements.Where(x => idSet.Contains(x.Id.IntegerValue));
            }
            foreach (Func<Element, bool> condition in conditions.ToList())
            {
                elements = elements.Where(condition);
            }
            return elements;
        }
    }

    /// <summary>The base of all element filters.</summary>
    public abstract class ElementFilter : IDisposable
    {
        internal ElementFilter()
        {
        }

        /// <summary>True when the element passes the filter.</summary>
        internal abstract bool Passes(Element element);

        public void Dispose()
        {
        }
    }

    /// <summary>Passes elements of that class or a class derived from it.</summary>
    public class ElementClassFilter : ElementFilter
    {
        private readonly Type type;

        public ElementClassFilter(Type type)
        {
            this.type = type ?? throw new ArgumentNullException(nameof(type));
        }

        internal override bool Passes(Element element)
        {
            return type.IsInstanceOfType(element);
        }
    }

    /// <summary>Passes elements of the category; inverted, elements of any other category or none.</summary>
    public class ElementCategoryFilter : ElementFilter
    {
        private readonly int categoryId;
        private readonly bool inverted;

        public ElementCategoryFilter(BuiltInCategory category)
            : this(category, false)
        {
        }

        public ElementCategoryFilter(BuiltInCategory category, bool inverted)
        {
            categoryId = (int)category;
            this.inverted = inverted;
        }

        internal override bool Passes(Element element)
        {
            bool inCategory = element.Category is not null && element.Category.Id.IntegerValue == categoryId;
            return inCategory != inverted;
        }
    }

    public class LogicalAndFilter : ElementFilter
    {
        private readonly List<ElementFilter> filters;

        public LogicalAndFilter(IList<ElementFilter> filters)
        {
            this.filters = filters?.ToList() ?? throw new ArgumentNullException(nameof(filters));
        }

        internal override bool Passes(Element element)
        {
            return filters.All(x => x.Passes(element));
        }
    }

    /// <summary>
    /// Passes elements whose parameter satisfies the rule. An instance that lacks the parameter is
    /// tested on its type's parameter; an element without the parameter at all does not pass.
    /// </summary>
    public class ElementParameterFilter : ElementFilter
    {
        private readonly FilterRule rule;

        public ElementParameterFilter(FilterRule rule)
        {
            this.rule = rule ?? throw new ArgumentNullException(nameof(rule));
        }

        internal override bool Passes(Element element)
        {
            return rule.Passes(element);
        }
    }

    public abstract class FilterRule : IDisposable
    {
        internal FilterRule()
        {
        }

        internal abstract bool Passes(Element element);

        public void Dispose()
        {
        }
    }

    /// <summary>Compares an ElementId parameter with a value (only FilterNumericEquals is provided).</summary>
    public class FilterElementIdRule : FilterRule
    {
        private readonly FilterableValueProvider valueProvider;
        private readonly FilterNumericRuleEvaluator evaluator;
        private readonly ElementId ruleValue;

        public FilterElementIdRule(FilterableValueProvider valueProvider, FilterNumericRuleEvaluator evaluator, ElementId ruleValue)
        {
            this.valueProvider = valueProvider ?? throw new ArgumentNullException(nameof(valueProvider));
            this.evaluator = evaluator ?? throw new ArgumentNullException(nameof(evaluator));
            this.ruleValue = ruleValue ?? throw new ArgumentNullException(nameof(ruleValue));
        }

        internal override bool Passes(Element element)
        {
            Parameter parameter = valueProvider.GetParameter(element);
            if (parameter is null || parameter.StorageType != StorageType.ElementId)
            {
                return false;
            }
            return evaluator.Evaluate(parameter.AsElementId().IntegerValue.CompareTo(ruleValue.IntegerValue));
        }
    }

    /// <summary>A string rule made by ParameterFilterRuleFactory; an unset value counts as "".</summary>
    internal class StringEqualsRule : FilterRule
    {
        private readonly FilterableValueProvider valueProvider;
        private readonly string ruleValue;
        private readonly bool caseSensitive;

        internal StringEqualsRule(FilterableValueProvider valueProvider, string ruleValue, bool caseSensitive)
        {
            this.valueProvider = valueProvider;
            this.ruleValue = ruleValue ?? string.Empty;
            this.caseSensitive = caseSensitive;
        }

        internal override bool Passes(Element element)
        {
            Parameter parameter = valueProvider.GetParameter(element);
            if (parameter is null || parameter.StorageType != StorageType.String)
            {
                return false;
            }
            return string.Equals(parameter.AsString() ?? string.Empty, ruleValue, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
        }
    }

    public abstract class FilterableValueProvider : IDisposable
    {
        internal FilterableValueProvider()
        {
        }

        internal abstract Parameter GetParameter(Element element);

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Provides a parameter's value: the id is a BuiltInParameter (negative) or the id of a
    /// SharedParameterElement of the document.
    /// </summary>
    public class ParameterValueProvider : FilterableValueProvider
    {
        public ParameterValueProvider(ElementId parameter)
        {
            Parameter = parameter ?? throw new ArgumentNullException(nameof(parameter));
        }

        internal ElementId Parameter { get; }

        internal override Parameter GetParameter(Element element)
        {
            return element.GetParameterForFilter(Parameter);
        }
    }

    public abstract class FilterNumericRuleEvaluator : IDisposable
    {
        internal FilterNumericRuleEvaluator()
        {
        }

        /// <summary>Evaluates the sign of (value - rule value).</summary>
        internal abstract bool Evaluate(int comparison);

        public void Dispose()
        {
        }
    }

    public class FilterNumericEquals : FilterNumericRuleEvaluator
    {
        public FilterNumericEquals()
        {
        }

        internal override bool Evaluate(int comparison)
        {
            return comparison == 0;
        }
    }

    public static class ParameterFilterRuleFactory
    {
        /// <summary>A rule passing elements whose String parameter equals the value (unset counts as "").</summary>
        public static FilterRule CreateEqualsRule(ElementId parameter, string value, bool caseSensitive)
        {
            return new StringEqualsRule(new ParameterValueProvider(parameter), value, caseSensitive);
        }
    }

    /// <summary>
    /// Passes elements whose box meets the outline grown by the tolerance on every side (touching
    /// counts). Elements without geometry do not pass.
    /// </summary>
    public class BoundingBoxIntersectsFilter : ElementFilter
    {
        private readonly Outline outline;
        private readonly double tolerance;

        public BoundingBoxIntersectsFilter(Outline outline, double tolerance)
        {
            this.outline = outline ?? throw new ArgumentNullException(nameof(outline));
            this.tolerance = tolerance;
        }

        internal override bool Passes(Element element)
        {
            BoundingBoxXYZ box = element.Box;
            if (box is null)
            {
                return false;
            }
            return Box.Touches(
                Box.FromPoints(outline.MinimumPoint, outline.MaximumPoint).Grow(tolerance),
                Box.FromPoints(box.Min, box.Max));
        }
    }

    /// <summary>
    /// Passes elements whose geometry (their box) overlaps the solid with a positive volume; faces
    /// that only touch do not count, as for Revit's solid intersection. The element that the solid
    /// came from passes too.
    /// </summary>
    public class ElementIntersectsSolidFilter : ElementFilter
    {
        private readonly Solid solid;

        public ElementIntersectsSolidFilter(Solid solid)
        {
            this.solid = solid ?? throw new ArgumentNullException(nameof(solid));
        }

        internal override bool Passes(Element element)
        {
            BoundingBoxXYZ box = element.Box;
            if (box is null)
            {
                return false;
            }
            Box elementBox = Box.FromPoints(box.Min, box.Max);
            return solid.Boxes.Any(x => Box.Overlaps(x, elementBox));
        }
    }
}
