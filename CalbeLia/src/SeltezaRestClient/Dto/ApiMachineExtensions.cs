/*
 * Maps a service machine to a ComputerModel. The tenant name comes from a lookup by customer code,
 * and the vCloud details come from the machine's AdditionalData JSON. Missing or unusable data
 * becomes an empty string instead of an error, so one odd machine never stops a list from mapping.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using CalbeLia.Models;

namespace SeltezaRestClient.Dto
{
    public static class ApiMachineExtensions
    {
        public static ComputerModel ToComputerModel(this ApiMachine apiMachine, Dictionary<string, TenantModel> tenantsLookup)
        {
            // tenantsLookup must not be null. A customer code with no entry gives an empty
            // TenantName, while a null CustomerCode makes TryGetValue throw.
            return new ComputerModel
            {
                Id = apiMachine.Id,
                MachineCode = apiMachine.MachineCode,
                CustomerCode = apiMachine.CustomerCode,
                DisplayName = apiMachine.DisplayName,
                ProtectionTypeName = apiMachine.ProtectionTypeName,
                VMDisplayName = apiMachine.VMDisplayName,
                NetBackupClientName = apiMachine.NetBackupClientName,
                Location = apiMachine.Location,
                TrafficLightStatus = apiMachine.TrafficLightStatus,
                IsInVCloud = apiMachine.IsInVCloud,
                LastSuccessfulBackupDate = apiMachine.LastSuccessfulBackupDate,
                VCloudDetailsForDisplay = getVCloudDetailsFromAdditionalData(apiMachine.IsInVCloud, apiMachine.AdditionalData),
                TenantName = tenantsLookup.TryGetValue(apiMachine.CustomerCode, out TenantModel tenant) ? tenant.Name : string.Empty
            };

            string getVCloudDetailsFromAdditionalData(bool isInVCloud, string additionalData)
            {
                if (!isInVCloud || additionalData.IsTrimmedNullOrEmpty())
                {
                    return string.Empty;
                }

                try
                {
                    // The anonymous template fixes the result type. JSON properties it lacks are
                    // ignored, and those the JSON lacks stay null.
                    var additional = JsonConvert.DeserializeAnonymousType(additionalData,
                        new
                        {
                            OrgName = (string)null, 
                            VdcName = (string)null, 
                            VAppName = (string)null
                        });

                    // All three names are required. For example,
                    // {"OrgName":"A","VdcName":"B","VAppName":"C"} gives "A / B / C", but drop
                    // VdcName and the result is empty. The JSON text "null" yields a null object,
                    // whose access throws and is caught below.
                    if (additional.OrgName.IsTrimmedNullOrEmpty() ||
                        additional.VdcName.IsTrimmedNullOrEmpty() ||
                        additional.VAppName.IsTrimmedNullOrEmpty())
                    {
                        return string.Empty;
                    }

                    return $"{additional.OrgName} / {additional.VdcName} / {additional.VAppName}";
                }
                catch
                {
                    // Malformed JSON, or any other failure while reading it, gives an empty
                    // string.
                    return string.Empty;
                }
            }
        }
    }
}
