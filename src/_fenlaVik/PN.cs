using System;
using System.Linq;
using System.Text;

namespace _fenlaVik
{
    /// <summary>
    /// Defines the Person Name (PN) datatype defined by DICOM.
    /// Encapsulates means to assembly component groups (alphabetic, ideographic or phonetic) in various ways.
    /// </summary>
    public class PN
    {
        /// <summary>
        /// Specifies the DICOM standard maximun component/group numbers and separartor characters.
        /// </summary>
        public const int c_MaxComponentNumber = 6;
        /// <summary>
        /// Veterinary names keep only two components: responsible person (0) and animal name (1).
        /// </summary>
        public const int c_MaxVeterinaryComponentNumber = 2;
        public const int c_MaxGroupNumber = 3;
        public const char c_GroupSeparator = '=';
        public const char c_ComponentSeparator = '^';
        public const int c_MiddleNameIndex = 2;
        public const int c_HL7SixthComponentIndex = 5;
        public const char c_SpaceChar = ' ';
        private bool m_IsVeterinaryUse;
        private int m_MaxComponentNumber;
        /// <summary>
        /// Indexed [component, group]. Group 0 is alphabetic, 1 ideographic, 2 phonetic. A null
        /// entry means the part is not available.
        /// </summary>
        private string[,] m_NameParts;

        /// <summary>
        /// Construct a new instance of the <see cref="PN"/> class. By default, the <paramref name="FullName"/> parameter
        /// is null, the internal <see cref="string"/> buffer is treated as "human person usage".
        /// </summary>
        /// <param name="FullName">Uncoded, regular <see cref="string"/> value of a person name. Used to initialize the <see cref="PN"/> instance.</param>
        /// <param name="IsVeterinaryUse">Initialize the <see cref="PN"/> instance to be used with veterinary data.</param>
        public PN(string FullName = null, bool IsVeterinaryUse = false)
        {
            Init(IsVeterinaryUse, FullName);
        }

        /// <summary>
        /// Construct a new instance of the <see cref="PN"/> class. By default, the <paramref name="FullName"/> parameter
        /// is null, the internal <see cref="string"/> buffer is treated as "human person usage". Person name components
        /// are initialized to null.
        /// </summary>
        /// <param name="IsVeterinaryUse">Initialize the <see cref="PN"/> instance to be used with veterinary data.</param>
        public PN(bool IsVeterinaryUse)
        {
            Init(IsVeterinaryUse, null);
        }
        #region Person Name Components
        /// <summary>
        /// Gets or sets value of the alphabetic family name complex. By interpreting person names as animals' carer names,
        /// "responsible family name" alias is also defined. Thus, property <see cref="AlphabeticResponsibleName"/>
        /// and <see cref="AlphabeticFamilyNameComplex"/> are identical. The first component represents family name
        /// of a human person in alphabetic (ISO/IR 6) character representation. The second and the third
        /// alphabetic components are defined in the DICOM Standard as "surname prefix" and "surname suffix",
        /// respectively.
        /// </summary>
        public string AlphabeticFamilyNameComplex
        {
            get
            {
                return GetNamePart(0, 0);
            }
            set
            {
                SetNamePart(0, 0, value);
            }
        }
        /// <summary>
        /// Gets or sets value of the alphabetic given name complex. By interpreting person names as animals' carer names,
        /// "responsible animal name" alias is also defined. Thus, property <see cref="AlphabeticAnimalName"/>
        /// and <see cref="AlphabeticGivenNameComplex"/> are identical. The second component represents man given name
        /// of a human person in alphabetic (ISO/IR 6) character representation. The second and the third
        /// alphabetic components are defined in the DICOM Standard as "given name prefix" and "given name suffix",
        /// respectively.
        /// </summary>
        public string AlphabeticGivenNameComplex
        {
            get
            {
                return GetNamePart(1, 0);
            }
            set
            {
                SetNamePart(1, 0, value);
            }
        }
        /// <summary>
        /// Gets or sets value of the alphabetic middle name string. The third component represents middle name
        /// of a human person in alphabetic (ISO/IR 6) character representation.
        /// </summary>
        public string AlphabeticMiddleName
        {
            get
            {
                return GetNamePart(c_MiddleNameIndex, 0);
            }
            set
            {
                SetNamePart(c_MiddleNameIndex, 0, value);
            }
        }
        /// <summary>
        /// Gets or sets value of the alphabetic name prefix. The fourth component represents a prefix
        /// of the human person name in alphabetic (ISO/IR 6) character representation. This property is usually
        /// ignored (or ever not used) when taken into account animal names (given by their carers)
        /// </summary>
        public string AlphabeticNamePrefix
        {
            get
            {
                return GetNamePart(3, 0);
            }
            set
            {
                SetNamePart(3, 0, value);
            }
        }
        /// <summary>
        /// Obtains or assigns value of the alphabetic name suffix. The fifth component represents a suffix
        /// of the human or animal name in alphabetic (ISO/IR 6) character representation.
        /// </summary>
        public string AlphabeticNameSuffix
        {
            get
            {
                return GetNamePart(4, 0);
            }
            set
            {
                SetNamePart(4, 0, value);
            }
        }
        public string AlphabeticHL7SixthComponent
        {
            get
            {
                return GetNamePart(c_HL7SixthComponentIndex, 0);
            }
            set
            {
                SetNamePart(c_HL7SixthComponentIndex, 0, value);
            }
        }
        /// <summary>
        /// Obtains or assigns value of the alphabetic responsible family name, which is equal to first component of the representation group.
        /// Therefore, the <see cref="AlphabeticResponsibleName"/> property and <see cref="AlphabeticFamilyNameComplex"/> property are identical.
        /// </summary>
        public string AlphabeticResponsibleName
        {
            get
            {
                return GetNamePart(0, 0);
            }
            set
            {
                SetNamePart(0, 0, value);
            }
        }
        /// <summary>
        /// Obtains or assigns vlaue of the alphabetic animal name. Semantical value is equal to the <see cref="AlphabeticGivenNameComplex"/> value.
        /// </summary>
        public string AlphabeticAnimalName
        {
            get
            {
                return GetNamePart(1, 0);
            }
            set
            {
                SetNamePart(1, 0, value);
            }
        }
        /// <summary>
        /// Gets or sets value of the ideographic family name complex. By interpreting person names as animals' carer names,
        /// "responsible family name" alias is also defined. Thus, property <see cref="IdeographicResponsibleName"/>
        /// and <see cref="IdeographicFamilyNameComplex"/> are identical. The first component represents family name
        /// of a human person in ideographic character representation. The second and the third ideographic components
        /// are defined in the DICOM Standard as "surname prefix" and "surname suffix", respectively.
        /// </summary>
        public string IdeographicFamilyNameComplex
        {
            get
            {
                return GetNamePart(0, 1);
            }
            set
            {
                SetNamePart(0, 1, value);
            }
        }
        /// <summary>
        /// Gets or sets value of the ideographic given name complex. By interpreting person names as animals' carer names,
        /// "responsible animal name" alias is also defined. Thus, property <see cref="IdeographicAnimalName"/>
        /// and <see cref="IdeographicGivenNameComplex"/> are identical. The second component represents man given name
        /// of a human person in ideographic character representation. The second and the third ideographic components
        /// are defined in the DICOM Standard as "given name prefix" and "given name suffix", respectively.
        /// </summary>
        public string IdeographicGivenNameComplex
        {
            get
            {
                return GetNamePart(1, 1);
            }
            set
            {
                SetNamePart(1, 1, value);
            }
        }
        /// <summary>
        /// Gets or sets value of the ideographic middle name component. The third <see cref="PN"/> component holds middle name
        /// of a human person in ideographic character representation.
        /// </summary>
        public string IdeographicMiddleName
        {
            get
            {
                return GetNamePart(c_MiddleNameIndex, 1);
            }
            set
            {
                SetNamePart(c_MiddleNameIndex, 1, value);
            }
        }
        /// <summary>
        /// Gets or sets value of the ideographic name prefix component. The fourth <see cref="PN"/> component holds
        /// a prefix of the human person name in ideographic character representation. This property is usually
        /// ignored (or ever not used) when taken into account animal names (given by their carers).
        /// </summary>
        public string IdeographicNamePrefix
        {
            get
            {
                return GetNamePart(3, 1);
            }
            set
            {
                SetNamePart(3, 1, value);
            }
        }
        /// <summary>
        /// Gets or sets value of the ideographic name suffix component. The fourth <see cref="PN"/> component holds a suffix
        /// of the human or animal name in ideographic character representation.
        /// </summary>
        public string IdeographicNameSuffix
        {
            get
            {
                return GetNamePart(4, 1);
            }
            set
            {
                SetNamePart(4, 1, value);
            }
        }
        public string IdeographicHL7SixthComponent
        {
            get
            {
                return GetNamePart(c_HL7SixthComponentIndex, 1);
            }
            set
            {
                SetNamePart(c_HL7SixthComponentIndex, 1, value);
            }
        }
        /// <summary>
        /// Gets or sets value of the ideographic "responsible name" component. Semantically, this value is equal
        /// to the first ideographic name <see cref="PN"/> component. 
        /// </summary>
        public string IdeographicResponsibleName
        {
            get
            {
                return GetNamePart(0, 1);
            }
            set
            {
                SetNamePart(0, 1, value);
            }
        }
        /// <summary>
        /// Gets or sets value of the ideographic animal name complex. Semantical value is equal to the <see cref="IdeographicGivenNameComplex"/> value.
        /// </summary>
        public string IdeographicAnimalName
        {
            get
            {
                return GetNamePart(1, 1);
            }
            set
            {
                SetNamePart(1, 1, value);
            }
        }
        /// <summary>
        /// Gets or sets value of the phonetic family name complex. By interpreting person names as animals' carer names,
        /// "responsible family name" alias is also defined. Thus, property <see cref="PhoneticResponsibleName"/>
        /// and <see cref="PhoneticFamilyNameComplex"/> are identical. The first component represents family name
        /// of a human person in phonetic character representation. The second and the third phonetic components
        /// are defined in the DICOM Standard as "surname prefix" and "surname suffix", respectively.
        /// </summary>
        public string PhoneticFamilyNameComplex
        {
            get
            {
                return GetNamePart(0, 2);
            }
            set
            {
                SetNamePart(0, 2, value);
            }
        }
        /// <summary>
        /// Gets or sets value of the phonetic given name complex. By interpreting person names as animals' carer names,
        /// "responsible animal name" alias is also defined. Thus, property <see cref="PhoneticAnimalName"/>
        /// and <see cref="PhoneticGivenNameComplex"/> are identical. The second component represents man given name
        /// of a human person in phonetic character representation. The second and the third phonetic components
        /// are defined in the DICOM Standard as "given name prefix" and "given name suffix", respectively.
        /// </summary>
        public string PhoneticGivenNameComplex
        {
            get
            {
                return GetNamePart(1, 2);
            }
            set
            {
                SetNamePart(1, 2, value);
            }
        }
        /// <summary>
        /// Gets or sets value of the phonetic middle name component. The third <see cref="PN"/> component holds middle name
        /// of a human person in phonetic character representation.
        /// </summary>
        public string PhoneticMiddleName
        {
            get
            {
                return GetNamePart(c_MiddleNameIndex, 2);
            }
            set
            {
                SetNamePart(c_MiddleNameIndex, 2, value);
            }
        }
        /// <summary>
        /// Gets or sets value of the phonetic name prefix component. The fourth <see cref="PN"/> component holds
        /// a prefix of the human person name in phonetic character representation. This property is usually
        /// ignored (or ever not used) when taken into account animal names (given by their carers).
        /// </summary>
        public string PhoneticNamePrefix
        {
            get
            {
                return GetNamePart(3, 2);
            }
            set
            {
                SetNamePart(3, 2, value);
            }
        }
        /// <summary>
        /// Gets or sets value of the phonetic name suffix component. The fourth <see cref="PN"/> component holds a suffix
        /// of the human or animal name in phonetic character representation.
        /// </summary>
        public string PhoneticNameSuffix
        {
            get
            {
                return GetNamePart(4, 2);
            }
            set
            {
                SetNamePart(4, 2, value);
            }
        }
        public string PhoneticHL7SixthComponent
        {
            get
            {
                return GetNamePart(c_HL7SixthComponentIndex, 2);
            }
            set
            {
                SetNamePart(c_HL7SixthComponentIndex, 2, value);
            }
        }
        /// <summary>
        /// Gets or sets value of the phonetic "responsible name" component. Semantically, this value is equal
        /// to the first phonetic name <see cref="PN"/> component. 
        /// </summary>
        public string PhoneticResponsibleName
        {
            get
            {
                return GetNamePart(0, 2);
            }
            set
            {
                SetNamePart(0, 2, value);
            }
        }
        /// <summary>
        /// Gets or sets value of the phonetic animal name complex. Semantical value is equal to the <see cref="PhoneticGivenNameComplex"/> value.
        /// </summary>
        public string PhoneticAnimalName
        {
            get
            {
                return GetNamePart(1, 2);
            }
            set
            {
                SetNamePart(1, 2, value);
            }
        }
        #endregion
        /// <summary>
        /// Returns the value of the given name part. If part is not available, null pointer is returned instead.
        /// Name part parameter indices are not checked.
        /// </summary>
        /// <param name="component">Component number. Index of the name component.</param>
        /// <param name="group">Group number. Index of the name component's component values.</param>
        /// <returns>Name part value is returned.</returns>
        /// <exception cref="System.ArgumentException">The value of <paramref name="component"/> is equal to or greater than <see cref="c_MaxComponentNumber"/> while object is not marked as veterinary one.</exception>
        #region Private Helper Methodss
        public string GetNamePart(int component, int group)
        {
            // Only the component index is checked. A group index outside 0..2 throws
            // IndexOutOfRangeException from the array.
            if (component >= m_MaxComponentNumber)
            {
                throw new System.ArgumentException("Only two components are allowed for veterinary use and 6 otherwise!");
            }
            return m_NameParts[component, group];
        }
        /// <summary>
        /// Sets the value of the one of the name parts in any group. Name part parameter indices are not checked.
        /// </summary>
        /// <param name="component">Component number. Index of the name component.</param>
        /// <param name="group">Group number. Index of the name component's component values.</param>
        /// <param name="Part">Value of the name component. If null, name component is marked as 'not available'.</param>
        /// <exception cref="System.ArgumentException">The value of <paramref name="component"/> is equal to or greater than <see cref="c_MaxComponentNumber"/> while object is not marked as veterinary one.</exception>
        public void SetNamePart(int component, int group, string Part)
        {
            if (component >= m_MaxComponentNumber)
            {
                throw new System.ArgumentException("Only two components are allowed for veterinary use and 6 otherwise!");
            }
            m_NameParts[component, group] = Part;
        }
        /// <summary>
        /// Obtains the DICOM representation of the name. Substructing and grouping separator characters (^ and =) are used
        /// if necessary (<see cref="c_ComponentSeparator"/> or <see cref="c_GroupSeparator"/>).
        /// </summary>
        /// <returns>DICOM representation of the name - as <see cref="string"/>.</returns>
        public string GetDicomRepresentation()
        {
            return Concatenate(true);
        }
        /// <summary>
        /// Obtains the native representation of the name - regardless of DICOM standard. All names written into the output <see cref="string"/> delimited
        /// by the grouping and component separator characters (= and ^) if necessary (<see cref="c_ComponentSeparator"/> or
        /// <see cref="c_GroupSeparator"/>).
        /// </summary>
        /// <returns>Native internal representation of the name - as <see cref="string"/>.</returns>
        public override string ToString()
        {
            return Concatenate(false);
        }
        /// <summary>
        /// Assembles inner representation of the name into a string.
        /// </summary>
        /// <param name="ForDicom">True if DICOM representation should be returned, otherwise any internal representation is accepted.</param>
        /// <returns>Encoded inner name representation into a string.</returns>
        private string Concatenate(bool ForDicom)
        {
            System.Text.StringBuilder nameBuilder = new System.Text.StringBuilder();
            // Go through components (complexes)...
            for (int complexIndex = 0; complexIndex < m_MaxComponentNumber; ++complexIndex)
            {
                // With ForDicom, the middle name and the sixth component are not written as
                // components of their own.
                if ((complexIndex != c_MiddleNameIndex && complexIndex != c_HL7SixthComponentIndex) || !ForDicom)
                {
                    for (int groupIndex = 0; groupIndex < c_MaxGroupNumber; ++groupIndex)
                    {
                        // ... and please over at all groups of a component.
                        nameBuilder.Append(m_NameParts[complexIndex, groupIndex]);
                        // With ForDicom on human names, the middle name follows the given name and
                        // the sixth component follows the suffix, each joined by a space.
                        if ((((complexIndex == 1) || (complexIndex == 4)) && !m_IsVeterinaryUse) & ForDicom && !string.IsNullOrEmpty(m_NameParts[complexIndex + 1, groupIndex]))
                        {
                            nameBuilder.Append(c_SpaceChar);
                            nameBuilder.Append(m_NameParts[complexIndex + 1, groupIndex]);
                        }
                        // '=' is written only if some later group of this component has a value,
                        // so trailing empty groups add no separators.
                        bool bHasNotNullComponent = false;
                        // Next group is only valid if any next groups' components are valid. Otherwise group separator char forgeting is OK.
                        for (int nextGroupIndex = groupIndex + 1; nextGroupIndex < c_MaxGroupNumber; ++nextGroupIndex)
                        {
                            if (!string.IsNullOrEmpty(m_NameParts[complexIndex, nextGroupIndex]))
                            {
                                bHasNotNullComponent = true;
                                break;
                            }
                        }
                        if (!bHasNotNullComponent)
                        {
                            break;
                        }
                        nameBuilder.Append(c_GroupSeparator);
                    }
                }
                // concatenation logic is similar to that one at groups: next component is only valid if any 
                // its' groups has value. If true complex separator character is added.
                for (int nextComplexIndex = complexIndex + 1; nextComplexIndex < m_MaxComponentNumber; ++nextComplexIndex)
                {
                    bool bComplexIsNotNull = false;
                    for (int groupIndex = 0; groupIndex < c_MaxGroupNumber; ++groupIndex)
                    {
                        if (!string.IsNullOrEmpty(m_NameParts[nextComplexIndex, groupIndex]))
                        {
                            bComplexIsNotNull = true;
                            break;
                        }
                    }
                    if (bComplexIsNotNull)
                    {
                        nameBuilder.Append(c_ComponentSeparator);
                        break;
                    }
                }
            }
            return nameBuilder.ToString();
        }
        /// <summary>
        /// Split given name component (in inverted HL7 or DICOM as well as without any encoding) into components and component groups.
        /// </summary>
        /// <param name="FullName">Full uncoded or DICOM encoded <see cref="PN"/> - value of this object. If null, all the components are marked as "not available".</param>
        private void Split(string FullName = null)
        {
            // Each pass takes the nearer of the next '^' and the next '=', and only that separator
            // advances. int.MaxValue stands for "no more separator".
            if (string.IsNullOrEmpty(FullName)) return;
            int componentSeparatorCharIndex = -1;
            int groupSeparatorCharIndex = -1;
            int componentIndex = 0;
            int groupIndex = 0;
            do
            {
                int componentSeparatorCharIndexTemp = int.MaxValue;
                if (componentSeparatorCharIndex < int.MaxValue) componentSeparatorCharIndexTemp = FullName.IndexOf(c_ComponentSeparator, componentSeparatorCharIndex + 1);
                if (componentSeparatorCharIndexTemp < 0) componentSeparatorCharIndexTemp = int.MaxValue;
                int groupSeparatorCharIndexTemp = int.MaxValue;
                if (groupSeparatorCharIndex < int.MaxValue) groupSeparatorCharIndexTemp = FullName.IndexOf(c_GroupSeparator, groupSeparatorCharIndex + 1);
                if (groupSeparatorCharIndexTemp < 0) groupSeparatorCharIndexTemp = int.MaxValue;
                int namePartIndexFrom;
                int namePartLength;
                // '=' moves to the next group of the same component. For example, "A=B" fills
                // [0,0]="A" and [0,1]="B".
                if (groupSeparatorCharIndexTemp < componentSeparatorCharIndexTemp)
                {
                    if (groupIndex == c_MaxGroupNumber) throw new System.ArgumentException("Too many groups detected in the given name!");
                    // A part starts after the last separator consumed, of either kind.
                    namePartIndexFrom = System.Math.Max(componentSeparatorCharIndex, groupSeparatorCharIndex) + 1;
                    namePartLength = groupSeparatorCharIndexTemp - namePartIndexFrom;
                    this.SetNamePart(componentIndex, groupIndex++, FullName.Substring(namePartIndexFrom, namePartLength));
                }
                else if (componentSeparatorCharIndexTemp < groupSeparatorCharIndexTemp)
                {
                    // '^' stores the part in front of it, then moves to the next component and
                    // resets the group to 0. For example, "A=B^C" fills [0,0]="A", [0,1]="B" and
                    // [1,0]="C".
                    if (componentIndex == m_MaxComponentNumber) throw new System.ArgumentException("Too many components detected in the given name!");
                    if (groupIndex == c_MaxGroupNumber) throw new System.ArgumentException("Too many groups detected in the given name!");
                    namePartIndexFrom = System.Math.Max(componentSeparatorCharIndex, groupSeparatorCharIndex) + 1;
                    namePartLength = componentSeparatorCharIndexTemp - namePartIndexFrom;
                    this.SetNamePart(componentIndex++, groupIndex, FullName.Substring(namePartIndexFrom, namePartLength));
                    groupIndex = 0;
                }
                else
                {
                    // When neither separator is left, the rest of the string becomes the last
                    // part.
                    if ((componentIndex == m_MaxComponentNumber) || (groupIndex == c_MaxGroupNumber)) throw new System.ArgumentException("Too many parts detected in the given name!");
                    namePartIndexFrom = System.Math.Max(componentSeparatorCharIndex, groupSeparatorCharIndex) + 1;
                    namePartLength = FullName.Length - namePartIndexFrom;
                    this.SetNamePart(componentIndex, groupIndex, FullName.Substring(namePartIndexFrom, namePartLength));
                }
                if (componentSeparatorCharIndexTemp <= groupSeparatorCharIndexTemp) componentSeparatorCharIndex = componentSeparatorCharIndexTemp;
                if (groupSeparatorCharIndexTemp <= componentSeparatorCharIndexTemp) groupSeparatorCharIndex = groupSeparatorCharIndexTemp;
            } while (componentSeparatorCharIndex < int.MaxValue || groupSeparatorCharIndex < int.MaxValue);
        }
        /// <summary>
        /// Allocates storage for name parts and splits the uncoded or encoded name value into parts.
        /// </summary>
        /// <param name="IsVeterinaryUse">True if object is used veterinary cases; otherwise false.</param>
        /// <param name="FullName">Uncoded or DICOM - invertet - person or animal full name to be splitted into components. Null if all name parts are undefined.</param>
        /// <exception cref="System.ArgumentException">Too many components/groups has been detected while splitting the argument string into parts.</exception>

        private void Init(bool IsVeterinaryUse = false, string FullName = null)
        {
            this.m_IsVeterinaryUse = IsVeterinaryUse;
            // The array size depends on the veterinary flag, so GetNamePart or SetNamePart with a
            // component index of 2 or more throws for veterinary names.
            this.m_MaxComponentNumber = (IsVeterinaryUse) ? c_MaxVeterinaryComponentNumber : c_MaxComponentNumber;
            this.m_NameParts = new string[m_MaxComponentNumber, c_MaxGroupNumber];
            this.Split(FullName);
        }
        #endregion
    }
}
