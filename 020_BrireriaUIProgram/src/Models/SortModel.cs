/*
 * Describes one sort criterion as a key and a direction that defaults to ascending, with both
 * exposed as properties set through SetProperty. Two models are equal when both key and direction
 * match. The hash code is computed from the same two properties, so an instance should not be
 * changed while it sits in a hash-based collection.
 */
using Brireria.Base.Uitls.Models;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Brireria.UI.Program.Models
{
    public class SortModel : ViewModelBase
    {
        private string _sortKey;
        /// <summary>
        /// The constructor writes the fields directly and bypasses the property setters.
        /// </summary>
        public  SortModel(string sortKey, SortType sortType = SortType.Asc)
        {
            _sortKey = sortKey;
            _sortType = sortType;
        }
        public  string SortKey
        {
            get { return _sortKey; }
            set
            {
                SetProperty(ref _sortKey, value);
            }
        }
        private SortType _sortType;
        public SortType SortType
        {
            get { return _sortType; }
            set
            {
                SetProperty(ref _sortType, value);
            }

        }

        public override int GetHashCode()
        {
            // Combines the same two properties that Equals compares, keeping hashing consistent
            // with equality.
            return HashCode.Combine(SortKey, SortType);
        }

        public override bool Equals(object? obj)
        {
             
            SortModel? other=obj as SortModel;
                if (other is null) return false;
                return SortKey == other.SortKey && SortType==other.SortType;
            
        }

    }
}
