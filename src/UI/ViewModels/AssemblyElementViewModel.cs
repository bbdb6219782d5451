using System;
using RbmCommon;
using RbmCommon.Models;
using RbmCommon.UI;

namespace ReversibleBIMModule.UI.ViewModels
{
    public class AssemblyElementViewModel : ViewModelBase, IEquatable<AssemblyElementViewModel>
    {
        /// <summary>
        /// Separator IDs count up from int.MinValue, so they stay clear of Revit element IDs, which
        /// are non-negative, and are unique for the lifetime of the process.
        /// </summary>
        private static int elementIdGenerator = int.MinValue;

        private int generatedAssemblySequenceNumber;
        private bool isSelected;
        private bool isFirstInSequence;

        /// <summary>
        /// Generated number based on AssemblyDependsOn and AssemblyTopology executed on this element
        /// </summary>
        public int GeneratedAssemblySequenceNumber
        {
            get => generatedAssemblySequenceNumber;
            set
            {
                generatedAssemblySequenceNumber = value;
                // Only the formatted string is announced, because that is the property the view
                // binds to.
                OnPropertyChanged("GeneratedAsemlbySequenceNumberString");
            }
        }

        /// <summary>
        /// Formated generated assembly sequence number
        /// </summary>
        public string GeneratedAsemlbySequenceNumberString
        {
            get
            {
                // Separators show an empty number instead of their -1.
                if (IsSeparator)
                {
                    return string.Empty;
                }

                return GeneratedAssemblySequenceNumber.ToString();
            }
        }

        public int ElementId { get; set; }
        public string FamilyTypeName { get; set; }

        /// <summary>
        /// Set to true if item have to be marked as first in sequence for parallel assembly
        /// </summary>
        public bool IsFirstInSequence
        {
            get => isFirstInSequence;
            set
            {
                isFirstInSequence = value;
                OnPropertyChanged("IsFirstInSequence");
            }
        }
        /// <summary>
        /// In a parallel sequence attribute in which sequence element belongs
        /// </summary>
        public int GroupId { get; set; } = -1;

        /// <summary>
        /// In a parallel sequence attribute which was element group identifier before changes.
        /// In most cases it will be zero index which define that element was not created by parallel assembly UI
        /// </summary>
        public int PreviousGroupId { get; set; } = -1;
        public bool InGroup { get; set; }

        /// <summary>
        /// Revit assembly sequece number
        /// </summary>
        public string AssemblySequenceNumber { get; set; } = string.Empty;
        public string LevelName { get; set; } = string.Empty;
        public bool ElementIsInSequence { get; set; }
        public bool ElementIsInParallelAssembly { get; set; }
        public bool IsSelected 
        { 
            get => isSelected; 
            set
            {
                isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public AssemblyElementViewModel(ElementInfo elementBasicInfo)
        {
            ElementId = elementBasicInfo.ElementId;
            FamilyTypeName = elementBasicInfo.FamilyTypeName;
            AssemblySequenceNumber = elementBasicInfo.AssemblySequenceNumber;
            LevelName = elementBasicInfo.LevelName;
        }

        public AssemblyElementViewModel(bool isInSequence, bool isInParallelAssembly, int groupId, ElementInfo elementBasicInfo)
        {
            PreviousGroupId = groupId;
            ElementId = elementBasicInfo.ElementId;
            FamilyTypeName = elementBasicInfo.FamilyTypeName;
            LevelName = elementBasicInfo.LevelName;

            // A non-numeric sequence number is dropped and the default empty string is kept. For
            // example, "12" is kept and "A1" becomes "".
            if (int.TryParse(elementBasicInfo.AssemblySequenceNumber, out int result))
            {
                AssemblySequenceNumber = elementBasicInfo.AssemblySequenceNumber;
            }

            ElementIsInSequence = isInSequence;
            ElementIsInParallelAssembly = isInParallelAssembly;

            // GroupId stays -1 unless the element belongs to a parallel assembly. PreviousGroupId
            // always keeps the id that was passed in.
            if (ElementIsInParallelAssembly)
            {
                GroupId = groupId;
            }
        }

        public AssemblyElementViewModel(ElementInfo elementBasicInfo, bool isGroupStart, bool isGroupEnding)
            : this(elementBasicInfo)
        {
            IsGroupStart = isGroupStart;
            IsGroupEnding = isGroupEnding;

            // A separator gets a fresh synthetic ID, so equality by ElementId never merges it with
            // a real element or with another separator.
            if (IsGroupStart || IsGroupEnding)
            {
                IsSeparator = true;
                ElementId = elementIdGenerator++;
                AssemblySequenceNumber = string.Empty;
                GeneratedAssemblySequenceNumber = -1;
            }
        }

        /// <summary>
        /// If true means that item was separator of the group on start
        /// </summary>
        public bool IsGroupStart { get; }

        /// <summary>
        /// If true means that item was separator of the group on end
        /// </summary>
        public bool IsGroupEnding { get; }

        /// <summary>
        /// If true means that it's a item was generated as separator
        /// </summary>
        public bool IsSeparator { get; }

        /// <summary>
        /// Identity is ElementId alone, to match GetHashCode, so two view models of the same
        /// element are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as AssemblyElementViewModel;

            if (other == null)
            {
                return false;
            }

            return other.ElementId == ElementId;
        }

        public override string ToString()
        {
            return $"{ElementId} : {FamilyTypeName}";
        }

        public override int GetHashCode()
        {
            return ElementId;
        }

        public bool Equals(AssemblyElementViewModel other)
        {
            if (other is null)
            {
                return false;
            }

            return other.ElementId == ElementId;
        }
    }
}
