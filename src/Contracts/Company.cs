/*
 * Maps a company record from the service's JSON. Codigo holds companyKey and is the Key, and
 * Descricao holds name. ToString gives key and name, for example C01 - Main. IsAllCompany carries
 * no JSON name attribute.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;

namespace GarroLix.Contracts
{
    public class Company
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("companyKey")]
        [Key]
        public string Codigo { get; set; }

        [JsonProperty("name")]
        public string Descricao { get; set; }

        [JsonProperty("companyTaxID")]
        public string CompanyTaxID { get; set; }

        [JsonProperty("isActive")]
        public bool IsActive { get; set; }

        public override string ToString()
        {
            return $"{this.Codigo} - {this.Descricao}";
        }

        public bool IsAllCompany { get; set; }
    }
}
