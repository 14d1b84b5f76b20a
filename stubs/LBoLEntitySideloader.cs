// Replacement for the LBoLEntitySideloader plug-in: finds the calling plug-in's entity
// definitions and registers each with the game's Library (config, logic class, sprite, texts).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using BepInEx.Bootstrap;
using LBoL.ConfigData;
using LBoL.Core;
using LBoL.Core.Battle;
using LBoL.Core.Units;
using LBoLEntitySideloader.Attributes;
using LBoLEntitySideloader.Entities;
using LBoLEntitySideloader.Resource;
using UnityEngine;
using YamlDotNet.Serialization;

namespace LBoLEntitySideloader {
    public static class EntityManager {
        public const string MikoGUID = "lbol.entitysideloader";

        /// <summary>Registers every concrete exhibit and status effect definition of the calling assembly.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterSelf() {
            var types = Assembly.GetCallingAssembly().GetTypes();
            // Any definition that is not an exhibit template is cast to StatusEffectTemplate, so
            // other kinds throw here; the real sideloader also registers cards, enemies and other
            // kinds.
            foreach (var type in types.Where(type => !type.IsAbstract && typeof(EntityDefinition).IsAssignableFrom(type))) {
                var definition = (EntityDefinition)Activator.CreateInstance(type);
                string id = definition.GetId().ToString();
                object config;
                Sprite sprite;
                if (definition is ExhibitTemplate exhibit) {
                    var exhibitConfig = exhibit.MakeConfig();
                    exhibitConfig.Id = id;
                    (config, sprite) = (exhibitConfig, exhibit.LoadSprite().main);
                } else {
                    var statusEffect = (StatusEffectTemplate)definition;
                    var effectConfig = statusEffect.MakeConfig();
                    effectConfig.Id = id;
                    (config, sprite) = (effectConfig, statusEffect.LoadSprite());
                }
                var logic = types.Single(logicType => logicType.GetCustomAttribute<EntityLogicAttribute>()?.DefinitionType == type);
                Library.Register(new(id, logic, config, sprite, definition.LoadLocalization().Texts));
            }
        }
    }

    /// <summary>The order of templates; nothing reads it here.</summary>
    public sealed class TemplateSequenceTable { }

    namespace Attributes {
        [AttributeUsage(AttributeTargets.Class)]
        public sealed class EntityLogicAttribute(Type definitionType) : Attribute {
            public Type DefinitionType => definitionType;
        }
    }

    namespace Entities {
        public sealed class IdContainer(string id) {
            public static implicit operator IdContainer(string id) => new(id);
            public override string ToString() => id;
        }

        public abstract class EntityDefinition {
            public abstract IdContainer GetId();
            public abstract LocalizationOption LoadLocalization();
        }

        public abstract class ExhibitTemplate : EntityDefinition {
            public abstract ExhibitConfig MakeConfig();
            public abstract ExhibitSprites LoadSprite();
        }

        public abstract class StatusEffectTemplate : EntityDefinition {
            public abstract StatusEffectConfig MakeConfig();
            public abstract Sprite LoadSprite();
        }

        public sealed class ExhibitSprites {
            public Sprite main;
        }
    }

    namespace Resource {
        public interface IResourceSource {
            byte[] Load(string name);
        }

        /// <summary>Files in the folder of the given plug-in's DLL, plus subPath.</summary>
        public sealed class DirectorySource(string pluginGuid, string subPath) : IResourceSource {
            public byte[] Load(string name) =>
                File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(Chainloader.PluginInfos[pluginGuid].Location), subPath, name));
        }

        /// <summary>Resources embedded in the assembly.</summary>
        public sealed class EmbeddedSource(Assembly assembly) : IResourceSource {
            public byte[] Load(string name) {
                using var stream = assembly.GetManifestResourceStream(name) ?? throw new FileNotFoundException(name);
                using var memory = new MemoryStream();
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        public static class ResourceLoader {
            public static Sprite LoadSprite(string name, IResourceSource source) => new(name, source.Load(name));
        }

        public sealed class LocalizationOption(IReadOnlyDictionary<string, string> texts) {
            public IReadOnlyDictionary<string, string> Texts => texts;
        }

        /// <summary>Texts of many entities from one English YAML file, prefix + "en.yaml", keyed by id.</summary>
        public sealed class BatchLocalization(IResourceSource source, Type templateType, string prefix) {
            private Dictionary<string, Dictionary<string, string>> entities;

            public LocalizationOption AddEntity(EntityDefinition definition) {
                // Read once, on the first AddEntity, and only in English; the real
                // BatchLocalization reads a file for each game language.
                entities ??= new DeserializerBuilder().Build()
                    .Deserialize<Dictionary<string, Dictionary<string, string>>>(Encoding.UTF8.GetString(source.Load(prefix + "en.yaml")));
                return new(entities[definition.GetId().ToString()]);
            }
        }
    }

    namespace BattleModifiers.Actions {
        /// <summary>Applies the effect made with the action to the unit, stacking like any apply,
        /// without raising StatusEffectAdding or StatusEffectAdded.</summary>
        public sealed class ApplySEnoTriggers(Type effectType, Unit target, int? level = null, int? duration = null) : BattleAction {
            public StatusEffectApplyEventArgs Args { get; } = new() { Unit = target, Effect = Library.CreateStatusEffect(effectType, level, duration) };

            internal override void Execute(BattleController battle) {
                if (target.IsAlive) target.AddStatusEffect(Args.Effect);
            }
        }
    }
}
