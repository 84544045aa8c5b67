/*
 * Loads question rows from XML_Questions.xml and maps each Row's QuestionId and QuestionName
 * attributes to a model holding an id and its text.
 */
using CommonClass;
using System.Xml.Linq;

namespace WelmeTro.Models
{
    public class ClsQuestionModel
    {
        /// <summary>
        /// Questions Id
        /// </summary>
        public int PropPubIntQuestionId { get; set; }

        /// <summary>
        /// Question Name
        /// </summary>
        public string? PropPubStrQuestion { get; set; }

        /// <summary>
        /// Returns list of Questions
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ClsQuestionModel> GetQuesttion()
        {
            // The query is deferred: the file is read here, but the attributes are parsed again on
            // each enumeration. A missing attribute or a non-numeric QuestionId throws only when
            // the result is enumerated.
            IEnumerable<ClsQuestionModel> Questions = from Usr in XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "XML_Questions.xml").Descendants("Row")
                                                      select new ClsQuestionModel
                                                      {
                                                          PropPubIntQuestionId = Convert.ToInt32(Usr.Attribute("QuestionId")!.Value),
                                                          PropPubStrQuestion = Usr.Attribute("QuestionName")!.Value
                                                      };
            return Questions;
        }
    }
}
