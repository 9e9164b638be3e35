/*
 * Builds a Product and its Steps from JSON, either as a new object or by overwriting one the
 * caller passes in. Both public overloads parse the text, replace a Steps object of the form
 * {"$values": [...]} with the bare array, and deserialize into OPCUAProductInfo with metadata
 * handling off. They then hand the result to a private mapper that copies the header fields and
 * wraps each step value in a new Parameter. Any failure in parsing or mapping is rethrown as a
 * JsonException that carries the original error as its InnerException.
 */
using Ixdelia.BendMaster.Infrastructure.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Ixdelia.BendMaster.Infrastructure.Utils
{
    public static class OPCUAProductConverter
    {
        /// <summary>
        /// 将OPCUA产品数据转换为内部Product模型
        /// </summary> 
        /// <returns>转换后的Product对象</returns>
        public static Product ConvertToProduct(string opcuaJson)
        {
            try
            {
                // 解析OPCUA JSON数据
                var jObject = JObject.Parse(opcuaJson);
                // The "as JObject" cast yields null when Steps is already an array or is missing,
                // so those inputs pass through unchanged; only the wrapped form gets unwrapped.
                var steps = jObject["Steps"] as JObject;
                if (steps != null && steps["$values"] != null)
                {
                    jObject["Steps"] = steps["$values"];
                }
                // With Ignore, Json.NET does not read $id, $ref or $type as metadata, so leftover
                // markers in the text do not trigger reference resolution or type selection.
                var settings = new JsonSerializerSettings
                {
                    MetadataPropertyHandling = MetadataPropertyHandling.Ignore
                };
                // The modified JObject is turned back into text and deserialized again, which is
                // how the Steps unwrap above takes effect.
                var opcuaProduct = JsonConvert.DeserializeObject<OPCUAProductInfo>(
                    jObject.ToString(),
                    settings
                );


                // 转换为内部模型
                return MapToNewProduct(opcuaProduct);
            }
            catch (Exception ex)
            {
                // The wrapping covers mapping too. A null opcuaJson, bad JSON or an exception
                // inside MapToNewProduct all surface as this JsonException.
                throw new JsonException("Failed to convert OPCUA product to internal model", ex);
            }
        }

        private static Product MapToNewProduct(OPCUAProductInfo opcuaProduct)
        {
            // A new product gets the current time as its creation time and an empty step list that
            // the loop below fills.
            var product = new Product
            {
                Name = opcuaProduct.Name,
                MaterialName = opcuaProduct.Material,

                Thickness = opcuaProduct.Thickness,
                DateTimeCreated = DateTime.Now,
                Steps = new ObservableCollection<Step>()
            };

            foreach (var opcuaStep in opcuaProduct.Steps)
            {
                // Each value goes into a fresh Parameter with only Value set, so every other
                // Parameter setting keeps its default. Steps are added in JSON array order, and
                // Index is copied, not renumbered.
                var step = new Step
                {
                    Index = opcuaStep.Index,
                    Angle = new Parameter() { Value = opcuaStep.Angle },
                    AngleCompensate1 = new Parameter() { Value = opcuaStep.Alpha_Y1 },
                    AngleCompensate2 = new Parameter() { Value = opcuaStep.Alpha_Y2 },
                    RTarget = new Parameter() { Value = opcuaStep.RTarget },
                    Z1TargetPosition = new Parameter() { Value = opcuaStep.Z1Target },
                    Z2TargetPosition = new Parameter() { Value = opcuaStep.Z2Target },
                    X_Targte = new Parameter() { Value = opcuaStep.XTargte },
                };
                Console.WriteLine(step.X_Targte.Value);
                Console.WriteLine(step.RTarget.Value);
                product.Steps.Add(step);
            }

            // StepNumber comes from the count, so a three-element Steps array gives 3 whatever the
            // Index values are.
            product.StepNumber = product.Steps.Count;
            return product;
        }

        /// <summary>
        /// 解析OPCUA产品数据并映射到现有的Product对象
        /// </summary> 
        /// <param name="existingProduct">要映射到的现有Product对象</param>
        /// <returns>更新后的Product对象</returns>
        public static Product ConvertToProduct(string opcuaJson, Product existingProduct)
        {
            // Uses the same parse, unwrap and deserialize steps as the first overload, but writes
            // the result into existingProduct. A null existingProduct throws inside this try and
            // is rethrown as JsonException.
            try
            {
                // 解析OPCUA JSON数据
                var jObject = JObject.Parse(opcuaJson);

                // 特殊处理Steps数组，将$values映射到Steps字段
                var steps = jObject["Steps"] as JObject;
                if (steps != null && steps["$values"] != null)
                {
                    jObject["Steps"] = steps["$values"];
                }

                // 反序列化OPCUA格式的数据
                var settings = new JsonSerializerSettings
                {
                    MetadataPropertyHandling = MetadataPropertyHandling.Ignore
                };
                var opcuaProduct = JsonConvert.DeserializeObject<OPCUAProductInfo>(
                    jObject.ToString(),
                    settings
                );

                // 映射到现有Product对象
                return MapToExistingProduct(opcuaProduct, existingProduct);
            }
            catch (Exception ex)
            {
                throw new JsonException("Failed to convert OPCUA product to internal model", ex);
            }
        }

        /// <summary>
        /// 将OPCUA产品对象映射到现有的Product对象
        /// </summary> 
        /// <param name="existingProduct">要映射到的现有Product对象</param>
        /// <returns>更新后的Product对象</returns>
        private static Product MapToExistingProduct(OPCUAProductInfo opcuaProduct, Product existingProduct)
        {
            // 映射基本信息
            existingProduct.Name = opcuaProduct.Name;
            existingProduct.MaterialName = opcuaProduct.Material;

            // Unlike the first overload, this leaves DateTimeCreated untouched, so the product
            // keeps its original creation time.
            existingProduct.Thickness = opcuaProduct.Thickness;

            // 映射步骤信息
            existingProduct.Steps.Clear(); // 清除旧的步骤

            // The old steps were cleared just above. If mapping throws partway, the product keeps
            // its new header fields and only the steps added so far.
            foreach (var opcuaStep in opcuaProduct.Steps)
            {
                var step = new Step
                {
                    Index = opcuaStep.Index,
                    Angle = new Parameter() { Value = opcuaStep.Angle },
                    AngleCompensate1 = new Parameter() { Value = opcuaStep.Alpha_Y1 },
                    AngleCompensate2 = new Parameter() { Value = opcuaStep.Alpha_Y2 },
                    RTarget = new Parameter() { Value = opcuaStep.RTarget },
                    Z1TargetPosition = new Parameter() { Value = opcuaStep.Z1Target },
                    Z2TargetPosition = new Parameter() { Value = opcuaStep.Z2Target },
                    X_Targte = new Parameter() { Value = opcuaStep.XTargte },
                };
                existingProduct.Steps.Add(step);
            }

            // 更新步骤数量
            existingProduct.StepNumber = existingProduct.Steps.Count;

            // Returns the same instance that was passed in, so callers holding that reference
            // already see every change.
            return existingProduct;
        }
    }
}
