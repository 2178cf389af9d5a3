namespace TPSModel
{
    /// <summary>
    /// One entry of a lookup table (TPSINF files): a key with its German short code and its
    /// German and English texts.
    /// </summary>
    public class TranslationElement
    {
        public TranslationElement(string key, string german, string english, string code)
        {
            this.Key = key;
            this.German = german;
            this.English = english;
            this.Code = code;
        }

        public string Key { get; set; }
        public string German { get; set; }
        public string English { get; set; }
        public string Code { get; set; }

        /// <summary>
        /// The text in the language of the model.
        /// </summary>
        public string Text
        {
            get { return Model.Instance.Language == Model.Languages.German ? this.German : this.English; }
        }
    }
}
