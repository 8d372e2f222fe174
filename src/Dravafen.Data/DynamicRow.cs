/*
 * Gives dynamic, property-style access to a DataRow's columns or, when built without a row, to an
 * internal name-to-value dictionary. The indexer and dynamic member access share the same get and
 * set paths.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Data;
using System.Linq.Expressions;
using Dravafen.Common.ErrorHandling;
using Dravafen.Common.Utility;

namespace Dravafen.Data
{
    public class DynamicRow : DynamicObject {
        private readonly DataRow _data;
        private readonly Dictionary<string, object> _dataDictionary;

        public DynamicRow() {
            _dataDictionary = new Dictionary<string,object>();
        }

        public DynamicRow(DataRow row) {
            _data = row;
        }

        public object this[string propertyName] {
            get {
                object result;
                TryGetMember(propertyName, out result);
                return result;
            }
            set {
                TrySetMember(propertyName, value);
            }
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result) {
            return TryGetMember(binder.Name, out result);
        }

        private bool TryGetMember(string propertyName, out object result) {
            result = null;
            try {
                // Any lookup failure, such as a missing column or key, is caught and reported as
                // false with a null result. The indexer therefore returns null for unknown names.
                result = _data != null ? _data[propertyName] : _dataDictionary[propertyName.ToLower()];
                return true;
            } catch {
                return false;
            }
        }

        public override bool TrySetMember(SetMemberBinder binder, object value) {
            return TrySetMember(binder.Name, value);
        }

        private bool TrySetMember(string propertyName, object value) {
            // Names are lowercased before storing, so in dictionary mode row.Name and row.name
            // reach the same entry. In DataRow mode the lowercased name is used as the column
            // name.
            propertyName = propertyName.ToLower();
            if (_data != null) {
                _data[propertyName] = value;                
            } else {
                _dataDictionary[propertyName] = value;   
            }
            return true;
        }

    }
}
