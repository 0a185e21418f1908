// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SyvonixVistaCmn.Survey.UserData
{
    public class CalculationCollection : ICalculationCollection
    {
        private readonly List<ICalculation> _calculations = new List<ICalculation>();

        public int Count { get { return _calculations.Count; } }

        public ICalculation this[int index] { get { return _calculations[index]; } }

        public void Add(ICalculation calculation)
        {
            _calculations.Add(calculation);
        }

        public void Clear()
        {
            _calculations.Clear();
        }

        /// <summary>
        /// The calculations as a JSON array: the flat dimension keeps the total calculations,
        /// the cross dimension the inner ones. Verbose gives every option, otherwise code, name,
        /// type, selection and display; scripts are beautified by the settings' adaptor.
        /// </summary>
        public string ToJSON(JSONCalculationSettings settings)
        {
            return JSON.JsonEncode(ToArrayList(settings));
        }

        public ArrayList ToArrayList(JSONCalculationSettings settings)
        {
            ArrayList list = new ArrayList();
            foreach (Calculation calculation in _calculations.Cast<Calculation>().Where(c => Fits(c, settings.Dimension)))
            {
                Hashtable json = calculation.ToHashtable();
                if (!settings.Verbose)
                {
                    json = new Hashtable { { "code", json["code"] }, { "name", json["name"] }, { "type", json["type"] },
                        { "isSelected", json["isSelected"] }, { "display", json["display"] } };
                }
                else if (settings.Adaptor != null)
                {
                    foreach (string key in new[] { "script", "baseScript" }.Where(k => (string)json[k] != string.Empty))
                    {
                        json[key] = settings.Adaptor.Beautify((string)json[key]);
                    }
                }
                list.Add(json);
            }
            return list;
        }

        public IEnumerator<ICalculation> GetEnumerator()
        {
            return _calculations.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private static bool Fits(ICalculation calculation, eJSONCalculationDimension dimension)
        {
            return dimension == eJSONCalculationDimension.Flat ? calculation.GetCalculationType() == eCalculationType.Total
                : dimension != eJSONCalculationDimension.Cross || calculation.GetCalculationType() == eCalculationType.Inner;
        }
    }
}
