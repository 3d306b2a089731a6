using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using GameConfig;
using GameConfig.TbGEnum;
using Luban;
using Xunit;

namespace Tests
{
    public class ConfigTests
    {
        /// <summary>
        /// Walks up from the test output folder until one holds 001_GameConfig; reaching the file
        /// system root throws.
        /// </summary>
        private static string DataDir()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "001_GameConfig")))
                dir = dir.Parent ?? throw new DirectoryNotFoundException("001_GameConfig");
            return Path.Combine(dir.FullName, "001_GameConfig", "Data");
        }

        [Fact]
        public void AllTablesLoadFromTheShippedFilesLookUpPrintAndResolve()
        {
            string dir = DataDir();
            var bufs = new Dictionary<string, ByteBuf>();
            // The loader records each buffer by table name, so the count and the leftover bytes
            // can be checked after Tables is built.
            var tables = new Tables(name => bufs[name] = new ByteBuf(File.ReadAllBytes(dir + "/" + name + ".bytes")));

            // Every table asked for is read to its last byte and has rows.
            Assert.Equal(25, bufs.Count);
            foreach (var buf in bufs)
                Assert.True(buf.Value.Size == 0, buf.Key + " has bytes left");
            // Each public property of Tables is one table, read through reflection so a new table
            // is checked without editing this test.
            var props = typeof(Tables).GetProperties();
            Assert.Equal(25, props.Length);
            foreach (var p in props)
            {
                var list = (IList)p.PropertyType.GetProperty("DataList").GetValue(p.GetValue(tables));
                Assert.True(list.Count > 0, p.Name + " is empty");
            }

            // Keyed tables: Get, GetOrDefault, indexer, DataList in file order.
            Assert.Equal("剑士", tables.TbGRole.Get(10001).RoleName);
            // DataList[1] is the second row in file order, which holds key 10002.
            Assert.Same(tables.TbGRole.DataList[1], tables.TbGRole[10002]);
            Assert.Null(tables.TbGRole.GetOrDefault(-1));
            Assert.Null(tables.TbGSysDungeon160002.GetOrDefault(99));
            Assert.Throws<KeyNotFoundException>(() => tables.TbGRole.Get(-1));
            Assert.Equal(3, tables.TbGRoleUpStar.Get(2).Merge);
            Assert.Equal(1.25f, tables.TbGMap[2].Scale);
            Assert.Equal(TGiftLimit.Daily, tables.TbGGift[1].Limit);

            // The list table (no key) keeps file order.
            Assert.Equal(2, tables.TbGShop.DataList.Count);
            // On this keyless table, Get and the indexer take a row position.
            Assert.Equal("每日特惠", tables.TbGShop.Get(0).Tig);
            Assert.Equal(2, tables.TbGShop[1].GiftId);

            // Rows print themselves, arrays and nested arrays through StringUtil.CollectionToString.
            Assert.Equal("{ id:10001,roleName:剑士,spine:20001,roleSkillIds:[10001,10002],roleAttackRange:150,roleHight:200,roleScale:100,}",
                tables.TbGRole[10001].ToString());
            string equip = tables.TbGRoleEquip[30001].ToString();
            Assert.Contains("baseAttributes:[[{ id:2,value:20,}],[{ id:2,value:30,},{ id:1,value:50,}]],", equip);
            Assert.Contains("highAttributes:[[{ id:1,value:10,},{ id:3,value:5,}],[]],", equip);
            Assert.Contains("rewards:[{ id:90001,count:10000,},{ id:90003,count:5,}],", tables.TbGGift[1].ToString());

            // References to TbGResource resolve, inline, in arrays and in nested beans.
            Assert.Same(tables.TbGResource[90004], tables.TbGSysDungeon[160001].Consume.Id_Ref);
            Assert.Same(tables.TbGResource[90002], tables.TbGGift[1].Exchanges[0].Id_Ref);
            Assert.Equal("强化石", tables.TbGRoleEquipQuality[1].Materials[1].Id_Ref.Name);
            Assert.Equal("钻石", tables.TbGSysDungeon160001[2].Data.Rewards[1].Id_Ref.Name);
        }
    }
}
