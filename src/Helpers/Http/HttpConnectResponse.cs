/*
 * These classes give the JSON shape of the Flex envelope reply, mapped by JsonProperty names.
 * HttpRequestAsync reads only Json and Errors, and the other fields are mapped but not read here.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LibraryFlex.Helpers.Http
{
    public class HttpConnectResponse
    {
        [JsonProperty("json")]
        public String Json { get; set; }

        [JsonProperty("logado")]
        public int Logado { get; set; }

        [JsonProperty("semlet")]
        public String Semlet { get; set; }

        [JsonProperty("isJson")]
        public int IsJson { get; set; }

        [JsonProperty("trocarSenha")]
        public int TrocarSenha { get; set; }

        [JsonProperty("log")]
        public int Log { get; set; }

        [JsonProperty("sexo")]
        public String Sexo { get; set; }

        [JsonProperty("action")]
        public HttpClientResponseActionModel Action { get; set; }

        [JsonProperty("aErrors")]
        public List<ErrorModel> Errors { get; set; }
    }

    public class ErrorModel
    {
        [JsonProperty("iNumero")]
        public int Numero { get; set; }

        [JsonProperty("iLinha")]
        public int Linha { get; set; }

        [JsonProperty("sTexto")]
        public string Texto { get; set; }

        [JsonProperty("sTarget")]
        public string Target { get; set; }

        [JsonProperty("bUserError")]
        public bool UserError { get; set; }

        [JsonProperty("sCaption")]
        public string Caption { get; set; }
    }

    public class HttpClientResponseActionModel
    {
        [JsonProperty("irPara")]
        public string IrPara { get; set; }

        [JsonProperty("parametros")]
        public List<string> Parametros { get; set; }

        [JsonProperty("dados")]
        public string Dados { get; set; }
    }
}
