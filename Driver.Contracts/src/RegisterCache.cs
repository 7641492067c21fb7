/*
 * Keeps register descriptions in a list and finds them by identifier or by register number through
 * two Hashtables that store each entry's list position. Add writes both index entries before
 * appending, so the recorded position equals the list count at that moment. Entries are never
 * removed one by one, only all at once by Clear, which keeps the stored positions valid. Two
 * further identifier lists flag registers for standard or for temporary continuous reading,
 * independent of the stored registers.
 */
#region Imports

using System.Collections;
using System.Collections.Generic;

#endregion

namespace Norvatec.FlowGate500.Driver.Contracts
{
    public class RegisterCache
    {
        #region Constructors

        public RegisterCache()
        {
            _registerCollection.Clear();
            _registerIndex.Clear();
            _registerModbusNumber.Clear();
        }

        #endregion

        #region Properties

        public int RegisterCount
        {
            get
            {
                return _registerCollection.Count;
            }
        }

        #endregion

        #region Members

        private readonly List<RegisterInfoSet> _registerCollection = new List<RegisterInfoSet>();

        private readonly Hashtable _registerIndex = new Hashtable();

        private readonly Hashtable _registerModbusNumber = new Hashtable();

        private readonly List<string> _registerStandardContiniusRead = new List<string>();

        private readonly List<string> _registerTemporaryContiniusRead = new List<string>();

        #endregion

        #region Methods

        public void Add(RegisterInfoSet regSet)
        {
            // Hashtable.Add throws on a duplicate or null key, so each identifier and each
            // register number may be added only once. A duplicate identifier throws before
            // anything is stored.
            _registerIndex.Add(regSet.Identifier, _registerCollection.Count);
            _registerModbusNumber.Add(regSet.RegisterNumber, _registerCollection.Count);
            _registerCollection.Add(regSet);
        }

        public void AddStandardReadRegister(string regIdent)
        {
            // Duplicates are kept, and the identifier need not name a stored register.
            _registerStandardContiniusRead.Add(regIdent);
        }

        public void AddStandardReadRegisterCollection(IList<string> registerIdentCollection)
        {
            _registerStandardContiniusRead.AddRange(registerIdentCollection);
        }

        public void AddTemporaryReadRegister(string regIdent)
        {
            _registerTemporaryContiniusRead.Add(regIdent);
        }

        public void AddTemporaryReadRegisterCollection(IList<string> registerIdentCollection)
        {
            _registerTemporaryContiniusRead.AddRange(registerIdentCollection);
        }

        public void Clear()
        {
            _registerCollection.Clear();
            _registerIndex.Clear();
            _registerModbusNumber.Clear();
            _registerStandardContiniusRead.Clear();
            _registerTemporaryContiniusRead.Clear();
        }

        public void ClearAllStandardReadFlags()
        {
            // Clears only the standard read flags; the stored registers and the temporary flags
            // stay.
            _registerStandardContiniusRead.Clear();
        }

        public void ClearAllTemporaryReadFlags()
        {
            _registerTemporaryContiniusRead.Clear();
        }

        /// <summary>
        /// Has no lookup guard, so the identifier must be present; for a missing one the lookup
        /// yields null, which cannot be unboxed to int, and the call throws.
        /// </summary>
        public int GetModbusRegisterNumber(string regIdent)
        {
            return _registerCollection[(int)_registerIndex[regIdent]].RegisterNumber;
        }
        
        public RegisterInfoSet GetRegisterInfo(string regIdent)
        {
            return _registerIndex.Contains(regIdent) ? _registerCollection[(int)_registerIndex[regIdent]] : null;
        }

        public RegisterInfoSet GetRegisterInfoByIndex(int index)
        {
            // ContainsValue scans every index entry, so the cost grows with the register count; an
            // index that is not stored returns null.
            return _registerIndex.ContainsValue(index) ? _registerCollection[index] : null;
        }

        public RegisterInfoSet GetRegisterInfoByModbusNumber(int modbusnumber)
        {
            // Keys are boxed ints, which Hashtable compares by value, so a register number finds
            // its entry.
            return _registerModbusNumber.Contains(modbusnumber) ? _registerCollection[(int)_registerModbusNumber[modbusnumber]] : null;
        }

        /// <summary>
        /// get the register internal list index via ident
        /// </summary>
        /// <returns> if -1 no index found else return index</returns>
        public int GetRegisterListIndexByIdent(string regIdent)
        {
            return _registerIndex.Contains(regIdent) ? (int)_registerIndex[regIdent] : -1;
        }

        /// <summary>
        /// get the register internal list index via modbus number
        /// </summary>
        /// <returns> if -1 no index found else return index</returns>
        public int GetRegisterListIndexByModmusNumber(int modbusnumber)
        {
            return _registerModbusNumber.Contains(modbusnumber) ? (int)_registerModbusNumber[modbusnumber] : -1;
        }

        public bool IsStandardRead(string ident)
        {
            // Checks by a linear scan that compares strings by value.
            return _registerStandardContiniusRead.Contains(ident);
        }

        public bool IsTemporaryRead(string ident)
        {
            return _registerTemporaryContiniusRead.Contains(ident);
        }

        #endregion
    }
}
