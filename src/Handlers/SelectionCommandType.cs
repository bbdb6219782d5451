namespace ReversibleBIMModule.Handlers
{
    //Enums
    internal enum SelectionCommandType
    {
        /// <summary>
        /// Values are matched by name in shown code only; their order carries no meaning here.
        /// </summary>
        ElementsOfSameType,
        MultipleElementsInSequence,
        LastInSequence,
        SingleElement,
        MultipleElements
    };
}
