namespace ReversibleBIMModule.Handlers
{
    //Enums
    internal enum SelectionCommandType
    {
        /// <summary>
        /// Values are matched by name; their order carries no meaning.
        /// </summary>
        ElementsOfSameType,
        MultipleElementsInSequence,
        LastInSequence,
        SingleElement,
        MultipleElements
    };
}
